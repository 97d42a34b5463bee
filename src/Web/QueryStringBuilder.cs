/*
 * Appends dictionary entries to a URL as URL-encoded name=value pairs. The first entry gets "?" or
 * "&" depending on whether the URL already contains a query string.
 */
using System.Collections.Generic;
using System.Web;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public class QueryStringBuilder : IQueryStringBuilder
    {
        public string GetNewUrl(string url, IDictionary<string, string> data)
        {
            // A null dictionary returns the URL untouched, and an empty one adds no separator
            // either.
            if (data == null)
            {
                return url;
            }

            bool first = true;

            foreach (KeyValuePair<string, string> param in data)
            {
                if (first)
                {
                    if (url.Contains("?"))
                    {
                        url += "&";
                    }
                    else
                    {
                        url += "?";
                    }
                    first = false;
                }
                else
                {
                    url += "&";
                }

                // HttpUtility.UrlEncode encodes spaces as "+", so "page?x=1" with {q:"a b"} gives
                // "page?x=1&q=a+b".
                url = url + HttpUtility.UrlEncode(param.Key) + "=" + HttpUtility.UrlEncode(param.Value);
            }

            return url;
        }
    }
}
