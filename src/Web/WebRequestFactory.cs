/*
 * Creates requests through WebRequest.Create behind IWebRequestFactory, so WebContent can be given
 * a different factory.
 */
using System.Net;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public class WebRequestFactory : IWebRequestFactory
    {
        public WebRequest GetWebRequest(string url)
        {
            return WebRequest.Create(url);
        }
    }
}
