/*
 * Exposes parts of an HTTP request: cookies, server variables, form fields, the raw and parsed
 * URL, and path mapping through MapPath.
 */
using System;
using System.Collections.Specialized;
using System.Web;

namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    [System.Obsolete("Use .net class instead")]
    public interface IHttpRequestWrapper
    {
        HttpCookieCollection Cookies { get; }

        NameValueCollection ServerVariables { get; }

        NameValueCollection Form { get; }

        string RawUrl { get; }

        Uri Url { get; }

        string MapPath(string path);
    }
}
