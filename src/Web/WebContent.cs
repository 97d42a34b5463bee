/*
 * Fetches a URL and returns its response body as text. GetContent normalises the method, turns
 * data into the query string for GET or into the request body for POST, gets the request from the
 * factory, applies the headers, and reads the whole response. Each step is an injected
 * collaborator that the constructor checks for null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public class WebContent : IWebContent
    {
        private readonly IWebRequestFactory _webRequestFactory;
        private readonly IQueryStringBuilder _queryStringBuilder;
        private readonly IPostDataSetter _postDataSetter;
        private readonly IHeaderSetter _headerSetter;

        public WebContent(IWebRequestFactory webRequestFactory, IQueryStringBuilder queryStringBuilder, IPostDataSetter postDataSetter, IHeaderSetter headerSetter)
        {
            if (webRequestFactory == null)
            {
                throw new ArgumentNullException(nameof(webRequestFactory));
            }

            if (queryStringBuilder == null)
            {
                throw new ArgumentNullException(nameof(queryStringBuilder));
            }

            if (postDataSetter == null)
            {
                throw new ArgumentNullException(nameof(postDataSetter));
            }

            if (headerSetter == null)
            {
                throw new ArgumentNullException(nameof(headerSetter));
            }

            _webRequestFactory = webRequestFactory;
            _queryStringBuilder = queryStringBuilder;
            _postDataSetter = postDataSetter;
            _headerSetter = headerSetter;
        }

        public string GetContent(string url, string method = "GET", IDictionary<string, string> data = null, IDictionary<string, string> headers = null)
        {
            // Trimming and upper-casing lets " post" match POST below.
            method = method.Trim().ToUpper();
            if (method == "GET")
            {
                // For GET, data goes into the URL; for methods other than GET and POST it is not
                // sent at all.
                url = _queryStringBuilder.GetNewUrl(url, data);
            }

            WebRequest request = _webRequestFactory.GetWebRequest(url);
            request.Method = method;
            // Headers are applied before the body is written, because an HttpWebRequest no longer
            // accepts header changes once its request stream is open.
            _headerSetter.SetHeader(request, headers);

            if (method == "POST")
            {
                _postDataSetter.SetPostData(request, data);
            }

            // GetResponse throws WebException for HTTP error statuses, so no body is returned for
            // them.
            using (WebResponse response = request.GetResponse())
            {
                using (Stream stream = response.GetResponseStream())
                {
                    // StreamReader decodes as UTF-8 unless a byte-order mark indicates otherwise;
                    // the response's declared charset is not consulted.
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }
    }
}
