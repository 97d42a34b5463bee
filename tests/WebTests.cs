/*
 * Runs the web helpers inside a hand-built System.Web request. Worker plays the server for a GET
 * or a form POST, and InRequest wraps it in an HttpContext with an in-process session, makes it
 * current and starts the kernel, so helpers read that ambient request. Request tests clear
 * HttpContext.Current in finally so no context leaks into later tests. The other tests need no
 * request: a loopback HttpListener echoes what IWebContent sends, and the rest check query-string
 * building, markup stripping and report URLs.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Ninject;
using Xunit;
using Zalrivel.Sitefinity.Utils.Web;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;
using Map = System.Collections.Generic.Dictionary<string, string>;

namespace Zalrivel.Sitefinity.Utils.Tests;

public class WebTests
{
	// A request as a web server hands it to System.Web: GET, or POST of a form.
	private class Worker : SimpleWorkerRequest
	{
		/// <summary>
		/// A null _body marks a GET; otherwise it holds the ASCII bytes of the url-encoded form,
		/// which also decide the verb and the content headers.
		/// </summary>
		private readonly byte[] _body;
		public Worker(string page, string query, string form) : base("/", "/", page, query, new StringWriter())
			=> _body = form == null ? null : Encoding.ASCII.GetBytes(form);
		public override string GetHttpVerbName() => _body == null ? "GET" : "POST";
		/// <summary>
		/// The host is always site.test:8080, which the path assertions echo; content type and
		/// length are given only for a POST, the length being the body's byte count as text.
		/// </summary>
		public override string GetKnownRequestHeader(int i) => i == HeaderHost ? "site.test:8080"
			: _body == null ? null : i == HeaderContentType ? "application/x-www-form-urlencoded" : i == HeaderContentLength ? "" + _body.Length : null;
		public override string MapPath(string path) => AppDomain.CurrentDomain.BaseDirectory + path;
		public override byte[] GetPreloadedEntityBody() => _body;
	}

	private static IKernel InRequest(string page, string query, string form = null)
	{
		// "/" here makes ~/a/b resolve to /a/b.
		AppDomain.CurrentDomain.SetData(".appVPath", "/"); // as a web host sets it
		var context = new HttpContext(new Worker(page, query, form));
		// Attaches a new, empty in-process session with a 20-minute timeout, so ISessionState
		// writes land in HttpContext.Current.Session.
		SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
			new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
		HttpContext.Current = context;
		return Host.Start();
	}

	[Fact]
	public void Request_HelpersWorkInsideARequest()
	{
		var kernel = InRequest("news/item", "page=2&Sort=asc&q=a+b");
		try
		{
			kernel.Get<IRequestStorage>().Set("n", 5);
			Assert.Equal(5, kernel.Get<IRequestStorage>().Get<int>("n"));
			kernel.Get<ISessionState>().Set("user", "ann");
			Assert.Equal("ann", HttpContext.Current.Session["user"]);

			kernel.Get<IUIMessages>().SetSuccess("Saved");
			var messages = kernel.Get<IUIMessages>();
			// With peek: true the message is read and kept; the next plain read returns and
			// removes it, so a third read through a newly resolved instance gives an empty string.
			Assert.Equal("Saved", messages.GetSuccess(peek: true));
			Assert.Equal("Saved", messages.GetSuccess());
			Assert.Equal("", kernel.Get<IUIMessages>().GetSuccess());

			kernel.Get<IHttpResponseWrapper>().Cookies.Add(new HttpCookie("c", "1"));
			Assert.Equal("1", HttpContext.Current.Response.Cookies["c"].Value);
			Assert.Equal("/news/item", kernel.Get<IHttpRequestWrapper>().Url.AbsolutePath);
			// A space becomes + and & becomes %26.
			Assert.Equal("a+b%26", kernel.Get<IHttpUtilityWrapper>().UrlEncode("a b&"));

			var path = kernel.Get<IPathHelper>();
			Assert.Equal("/news/item", path.GetRelativeUrl());
			Assert.True(path.IsRelativeUrl("/NEWS/item"));
			Assert.Equal("http://site.test:8080", path.GetProtocolAndDomain());
			Assert.Equal("/news/item?page=2&Sort=asc&q=a+b", path.GetCurrentUrl());
			Assert.Equal("/news/item", path.GetCurrentUrlWithoutQueryString());
			// The key match ignores case: PAGE drops page=2 and the other pairs keep their order.
			Assert.Equal("Sort=asc&q=a+b", path.GetQueryString("PAGE"));
			Assert.Equal("/a/b", path.ToAbsolute("~/a/b"));
			// A return URL with a non-ASCII character survives the round trip unchanged.
			Assert.Equal("/cart?y=ü", path.DecodeReturnUrl(path.GenerateReturnUrl("/cart?y=ü")));

			var settings = kernel.Get<IAppSettingsStorage>();
			Assert.Equal(2525, settings.Get<int>("smtp:port"));
			// The default "anon" comes back because no value is found for smtp:username.
			Assert.Equal("anon", settings.Get("smtp:username", "anon"));
			Assert.EndsWith("EmailTextSender,Zalrivel.Sitefinity.Utils", kernel.Get<Settings.Interfaces.IUtilsAppSettings>().SMSProviderClassPath);

			// A value-less parameter and a repeated key are written back as they came.
			InRequest("news/item", "t=1&t=2&flag&a%26b=c&page=2");
			// The helper resolved earlier reads the new current request, so it sees the second
			// query string.
			Assert.Equal("t=1&t=2&flag&a%26b=c", path.GetQueryString("page"));
		}
		finally { HttpContext.Current = null; }
	}

	public class Line { public int Qty { get; set; } public string Sku { get; set; } public DayOfWeek Day { get; set; } public int? Size { get; set; } }

	[Fact]
	public void PostedData_ReadsTheFormOfAPost()
	{
		// The form repeats n, gives tags one empty value, and lists l through index fields naming
		// entries 0 and k, the second with an unparsable Qty.
		var kernel = InRequest("order", "", "n=7&n=x&flag=true&tags=a&tags=&l.index=0&l.index=k"
			+ "&l[0].Qty=2&l[0].Sku=A1&l[0].Day=Monday&l[0].Size=40&l[k].Qty=bad&l[k].Sku=B2");
		try
		{
			var helper = kernel.Get<IPostedDataHelper>();
			var data = helper.BuildGenericPostDataFromRequest(kernel.Get<HttpRequestBase>());
			Assert.Equal(new[] { "7", "x" }, data["n"]);
			Assert.Equal(7, helper.GetInt(data, "n"));
			// GetInt takes the first value, 7; GetIntArray puts the default 9 in place of x,
			// giving [7, 9].
			Assert.Equal(new[] { 7, 9 }, helper.GetIntArray(data, "n", 9));
			Assert.True(helper.GetBool(data, "flag"));
			// The empty tags value is replaced by the default "-".
			Assert.Equal(new[] { "a", "-" }, helper.GetStringArray(data, "tags", "-"));
			var lines = helper.GetComplexObjectList<Line>(data, "l");
			Assert.Equal((2, "A1", DayOfWeek.Monday, (int?)40), (lines[0].Qty, lines[0].Sku, lines[0].Day, lines[0].Size));
			// Qty=bad leaves the property at 0 and the absent Size stays null, without failing the
			// whole list.
			Assert.Equal((0, "B2", (int?)null), (lines[1].Qty, lines[1].Sku, lines[1].Size));
		}
		finally { HttpContext.Current = null; }
	}

	[Fact]
	public void WebContent_TalksToALoopbackServer()
	{
		// Binding port 0 gets a free port; the listener is stopped at once so HttpListener can
		// take that port.
		var free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		var url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/echo/";
		free.Stop();
		using var listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();
		// Each request is answered with its method, path and query, content type, X-Token header
		// and body, joined by |.
		Task.Run(() =>
		{
			while (listener.IsListening)
			{
				var context = listener.GetContext();
				var r = context.Request;
				var answer = Encoding.UTF8.GetBytes(string.Join("|", r.HttpMethod, r.Url.PathAndQuery, r.ContentType,
					r.Headers["X-Token"], new StreamReader(r.InputStream).ReadToEnd()));
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}
		});

		var web = Host.Start().Get<IWebContent>();
		var data = new Map { ["a"] = "1", ["b"] = "x y" };
		// The padded, lower-case " get " is still a GET; the data is added after the existing p=0,
		// and the empty fields mean no content type, token or body.
		Assert.Equal("GET|/echo/?p=0&a=1&b=x+y|||", web.GetContent(url + "?p=0", " get ", data));
		// The content-type key is given in lower case; the data is sent url-encoded in the body
		// and X-Token passes through.
		Assert.Equal("POST|/echo/|application/x-www-form-urlencoded|t1|a=1&b=x+y", web.GetContent(url, "POST", data,
			new Map { ["content-type"] = "application/x-www-form-urlencoded", ["X-Token"] = "t1" }));
		// An empty-string key sends its value as the raw body, here JSON.
		Assert.Equal("POST|/echo/|application/json||{\"k\":1}", web.GetContent(url, "POST",
			new Map { [""] = "{\"k\":1}" }, new Map { ["Content-Type"] = "application/json" }));
	}

	[Fact]
	public void QueryStringAndMarkup()
	{
		// Keys and values are url-encoded and appended after q=1; an empty value still yields e=.
		Assert.Equal("/s?q=1&k+1=a%26b&e=", new QueryStringBuilder().GetNewUrl("/s?q=1", new Map { ["k 1"] = "a&b", ["e"] = "" }));
		// Tags and attributes are dropped, while the entity &lt; stays encoded.
		Assert.Equal("a bold b &lt; c", new MarkupHelper().StripHtml("<p class=\"x\">a <b>bold</b> b</p> &lt; c"));
	}

	public class SalesReport : ReportModelBase { public int Month { get; set; } }

	/// <summary>
	/// Exposes the protected GetReportUrl to the test.
	/// </summary>
	private class Reports : ReportController { public string Url(ReportModelBase model) => GetReportUrl(model); }

	[Fact]
	public void ReportUrl_CarriesOnlyTheModelsOwnFields()
	{
		AppDomain.CurrentDomain.SetData(".appVPath", "/");
		// HasSubReport is set on the base model, yet only Month is expected in Parameters;
		// ModelType must be a name Type.GetType can resolve.
		var url = new Reports().Url(new SalesReport { Month = 5, HasSubReport = true });
		var query = HttpUtility.ParseQueryString(url.Substring(url.IndexOf('?')));
		Assert.StartsWith("/Reports/ReportViewer.aspx?", url);
		Assert.Equal("{\"Month\":5}", query["Parameters"]);
		Assert.Equal(typeof(SalesReport), Type.GetType(query["ModelType"]));
	}
}
