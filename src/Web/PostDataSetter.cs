/*
 * Writes a form-encoded body into an outgoing WebRequest. The body is either a raw string passed
 * under an empty key, or the dictionary encoded into name=value pairs by the query-string builder.
 * WebContent calls it for POST requests after the headers are set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public class PostDataSetter : IPostDataSetter
    {
        private readonly IQueryStringBuilder _queryStringBuilder;

        public PostDataSetter(IQueryStringBuilder queryStringBuilder)
        {
            if (queryStringBuilder == null)
            {
                throw new ArgumentNullException(nameof(queryStringBuilder));
            }

            _queryStringBuilder = queryStringBuilder;
        }

        public void SetPostData(WebRequest request, IDictionary<string, string> data)
        {
            if (data == null)
            {
                return;
            }

            string postData;
            // An entry whose key is the empty string is written as the body verbatim, and all
            // other entries are ignored.
            if (data.ContainsKey(""))
            {
                postData = data[""];
            }
            else
            {
                postData = _queryStringBuilder.GetNewUrl("", data);
                // The builder starts from an empty URL, so its output begins with "?": {a:"1",
                // b:"x y"} gives "?a=1&b=x+y", which is trimmed to "a=1&b=x+y".
                postData = postData.TrimStart('?');
            }

            // An empty body, for example from an empty dictionary, leaves the request stream
            // unopened.
            if (postData != "")
            {
                using (Stream stream = request.GetRequestStream())
                {
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        writer.Write(postData);
                    }
                }
            }
        }
    }
}
