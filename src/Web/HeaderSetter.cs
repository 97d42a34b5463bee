/*
 * Copies a dictionary of headers onto a WebRequest; a null dictionary does nothing.
 */
using Zalrivel.Sitefinity.Utils.Web.Interfaces;
using System.Collections.Generic;
using System.Net;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public class HeaderSetter : IHeaderSetter
    {
        public void SetHeader(WebRequest request, IDictionary<string, string> headers)
        {
            if (headers == null) return;

            foreach (var header in headers)
            {
                // Content-Type is matched ignoring case and surrounding spaces and goes through
                // the ContentType property; every other key is written to Headers with its
                // original spelling.
                if (header.Key.Trim().ToLower() == "content-type")
                    request.ContentType = header.Value;
                else
                    request.Headers[header.Key] = header.Value;
            }
        }
    }
}
