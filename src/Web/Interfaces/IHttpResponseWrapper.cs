/*
 * Exposes only the response cookie collection.
 */
using System;
using System.Web;

namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    [System.Obsolete("Use .net class instead")]
    public interface IHttpResponseWrapper
    {
        HttpCookieCollection Cookies { get; }
    }
}
