// Stand-in for the web server that hosts an ASP.NET site (IIS, or xsp4, which does not start under
// Mono 6.8): an HttpListener on 127.0.0.1 that hands each request to HttpRuntime in the site's
// application domain (ApplicationHost.CreateApplicationHost) through a SimpleWorkerRequest, and
// sends back the status, headers and body that the site wrote. Request bodies are not passed on.
// The site's bin folder must hold this assembly (the example site references this project).
// Usage: mono Zalrivel.Stubs.WebServer.exe <site folder> <port>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;

namespace Stubs.WebServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: Zalrivel.Stubs.WebServer.exe <site folder> <port>");
                Environment.Exit(2);
            }

            string site = Path.GetFullPath(args[0]);
            var host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", site);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[1]) + "/");
            listener.Start();
            Console.WriteLine("Serving " + site + " on http://127.0.0.1:" + args[1] + "/");

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Serve(host, context));
            }
        }

        private static void Serve(SiteHost host, HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            try
            {
                var headers = new Dictionary<string, string>();
                foreach (string name in request.Headers.AllKeys)
                {
                    headers[name] = request.Headers[name];
                }

                Reply reply = host.Process(request.HttpMethod, request.Url.AbsolutePath, request.Url.Query.TrimStart('?'), headers);
                response.StatusCode = reply.Status;
                foreach (var header in reply.Headers)
                {
                    if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                    if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) response.ContentType = header.Value;
                    else response.AddHeader(header.Key, header.Value);
                }
                // Content-Length from the site is dropped and set from the buffered body. The
                // whole response is collected before any byte is sent, whereas IIS can send output
                // as the site flushes it.
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }
    }

    [Serializable]
    public class Reply
    {
        public int Status = 200;
        public List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
        public byte[] Body = new byte[0];
    }

    /// <summary>Lives in the site's application domain and runs requests there.</summary>
    public class SiteHost : MarshalByRefObject
    {
        public override object InitializeLifetimeService() => null;

        public Reply Process(string method, string path, string query, Dictionary<string, string> headers)
        {
            var request = new WorkerRequest(method, path, query, headers);
            HttpRuntime.ProcessRequest(request);
            request.Done.Wait(TimeSpan.FromMinutes(2));
            request.Reply.Body = request.Body.ToArray();
            return request.Reply;
        }
    }

    internal class WorkerRequest : SimpleWorkerRequest
    {
        private readonly string _method;
        private readonly string _path;
        private readonly string _query;
        private readonly Dictionary<string, string> _headers;

        public WorkerRequest(string method, string path, string query, Dictionary<string, string> headers)
            : base(path.TrimStart('/'), query, TextWriter.Null)
        {
            _method = method;
            _path = path;
            _query = query;
            _headers = new Dictionary<string, string>(headers, StringComparer.OrdinalIgnoreCase);
        }

        public Reply Reply { get; } = new Reply();
        public MemoryStream Body { get; } = new MemoryStream();
        public ManualResetEventSlim Done { get; } = new ManualResetEventSlim();

        public override string GetHttpVerbName() => _method;
        public override string GetUriPath() => _path;
        public override string GetFilePath() => _path;
        /// <summary>
        /// Path info is always empty and the full path is the file path, so a path such as
        /// /page.aspx/extra is not split the way IIS splits it.
        /// </summary>
        public override string GetPathInfo() => "";
        public override string GetRawUrl() => _path + (_query.Length > 0 ? "?" + _query : "");
        public override string GetLocalAddress() => "127.0.0.1";
        public override string GetRemoteAddress() => "127.0.0.1";

        public override string GetKnownRequestHeader(int index)
        {
            return _headers.TryGetValue(GetKnownRequestHeaderName(index), out string value) ? value : null;
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return _headers.TryGetValue(name, out string value) ? value : null;
        }

        /// <summary>
        /// The status description is dropped, so HttpListener sends its own reason phrase for the
        /// code, whereas IIS sends the description the site set.
        /// </summary>
        public override void SendStatus(int statusCode, string statusDescription) => Reply.Status = statusCode;
        public override void SendKnownResponseHeader(int index, string value) => Reply.Headers.Add(new KeyValuePair<string, string>(GetKnownResponseHeaderName(index), value));
        public override void SendUnknownResponseHeader(string name, string value) => Reply.Headers.Add(new KeyValuePair<string, string>(name, value));
        public override void SendResponseFromMemory(byte[] data, int length) => Body.Write(data, 0, length);

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = File.OpenRead(filename))
            {
                file.Seek(offset, SeekOrigin.Begin);
                var buffer = new byte[length < 0 ? file.Length - offset : length];
                int read = file.Read(buffer, 0, buffer.Length);
                Body.Write(buffer, 0, read);
            }
        }

        public override void EndOfRequest() => Done.Set();
    }
}
