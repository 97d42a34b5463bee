/*
 * Exposes the cookie collection of a System.Web HttpResponse behind an interface, forwarding to
 * the wrapped response on each access.
 */
using System;
using System.Web;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Web
{
    [Obsolete("Use .net class instead")]
    public class HttpResponseWrapper : IHttpResponseWrapper
    {
        private readonly HttpResponse _response;

        public HttpResponseWrapper(HttpResponse response)
        {
            _response = response;
        }

        public HttpCookieCollection Cookies => _response.Cookies;
    }
}
