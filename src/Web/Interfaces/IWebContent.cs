/*
 * Fetches a URL's content as a string, with method defaulting to GET and optional data and header
 * dictionaries.
 */
using System.Collections.Generic;

namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    public interface IWebContent
    {
        string GetContent(
            string url,
            string method = "GET",
            IDictionary<string, string> data = null,
            IDictionary<string, string> headers = null);
    }
}
