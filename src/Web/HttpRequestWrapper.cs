/*
 * Exposes cookies, server variables, URL, raw URL, form and MapPath of a System.Web HttpRequest
 * behind an interface by forwarding each access to the wrapped request.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Web
{
    [Obsolete("Use .net class instead")]
    public class HttpRequestWrapper : IHttpRequestWrapper
    {
        private readonly HttpRequest _request;

        public HttpRequestWrapper(HttpRequest request)
        {
            // The request is stored without a null check, so a null surfaces only when a member is
            // used.
            _request = request;
        }

        public HttpCookieCollection Cookies => _request.Cookies;

        public NameValueCollection ServerVariables => _request.ServerVariables;

        public Uri Url => _request.Url;

        public string RawUrl => _request.RawUrl;

        public NameValueCollection Form => _request.Form;

        public string MapPath(string path)
        {
            return _request.MapPath(path);
        }
    }
}
