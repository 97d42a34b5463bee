/*
 * Creates the WebRequest for a given URL string.
 */
using System.Net;

namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    public interface IWebRequestFactory
    {
        WebRequest GetWebRequest(string url);
    }
}
