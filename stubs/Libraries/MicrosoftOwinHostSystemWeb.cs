// Stand-in for Microsoft.Owin.Host.SystemWeb: request.GetOwinContext() on an HttpRequestBase.
// There is no OWIN pipeline here: the first call in a request makes an OWIN environment
// dictionary from the System.Web request and keeps it in HttpContext.Items["owin.Environment"];
// every call wraps that same environment in a Microsoft.Owin.OwinContext. Its Authentication
// manager works on the environment, so SignIn/SignOut are recorded there ("security.SignOut",
// "security.SignOutProperties", ...) for whoever handles the response.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Web.Routing;
using Microsoft.Owin;

namespace System.Web
{
    public static class HttpRequestExtensions
    {
        private const string EnvironmentKey = "owin.Environment";

        public static IOwinContext GetOwinContext(this HttpRequestBase request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));

            HttpContextBase context = GetHttpContext(request);
            if (context == null)
            {
                throw new InvalidOperationException("No HttpContext was found for the request, so it has no OWIN environment.");
            }

            IDictionary items = context.Items;
            if (!(items[EnvironmentKey] is IDictionary<string, object> environment))
            {
                environment = CreateEnvironment(context, request);
                items[EnvironmentKey] = environment;
            }
            return new OwinContext(environment);
        }

        private static HttpContextBase GetHttpContext(HttpRequestBase request)
        {
            try
            {
                RequestContext requestContext = request.RequestContext;
                if (requestContext?.HttpContext != null)
                {
                    return requestContext.HttpContext;
                }
            }
            catch (Exception e) when (e is NotImplementedException || e is ArgumentNullException || e is HttpException)
            {
                // A request object without a request context: use the current one below.
            }

            return HttpContext.Current == null ? null : new HttpContextWrapper(HttpContext.Current);
        }

        private static IDictionary<string, object> CreateEnvironment(HttpContextBase context, HttpRequestBase request)
        {
            var environment = new Dictionary<string, object>(StringComparer.Ordinal)
            {
                ["owin.Version"] = "1.0",
                ["owin.CallCancelled"] = CancellationToken.None,
                ["owin.RequestHeaders"] = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase),
                ["owin.RequestBody"] = Stream.Null,
                ["owin.ResponseHeaders"] = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase),
                ["owin.ResponseBody"] = Stream.Null,
                ["System.Web.HttpContextBase"] = context
            };

            try
            {
                Uri url = request.Url;
                string pathBase = request.ApplicationPath == "/" ? "" : (request.ApplicationPath ?? "");
                string path = request.Path ?? "/";
                environment["owin.RequestMethod"] = request.HttpMethod;
                environment["owin.RequestScheme"] = url?.Scheme ?? "http";
                environment["owin.RequestPathBase"] = pathBase;
                environment["owin.RequestPath"] = path.StartsWith(pathBase, StringComparison.OrdinalIgnoreCase)
                    ? path.Substring(pathBase.Length)
                    : path;
                environment["owin.RequestQueryString"] = url != null && url.Query.Length > 0 ? url.Query.Substring(1) : "";

                var headers = (IDictionary<string, string[]>)environment["owin.RequestHeaders"];
                if (request.Headers != null)
                {
                    foreach (string name in request.Headers.AllKeys)
                    {
                        headers[name] = request.Headers.GetValues(name);
                    }
                }
            }
            catch (Exception e) when (e is NotImplementedException || e is HttpException)
            {
                // A request object that cannot tell these gives an environment without them.
            }
            return environment;
        }
    }
}
