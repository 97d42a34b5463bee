/*
 * Exposes the static PathHelper as an instance implementing IPathHelper, so code that builds or
 * inspects URLs of the current request can take it as a dependency. It holds no state, and each
 * method forwards its arguments and returns PathHelper's result unchanged.
 */
using Zalrivel.Sitefinity.Utils.Web.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public class PathHelperWrapper : IPathHelper
    {
        public string GetCurrentUrl()
        {
            return PathHelper.GetCurrentUrl();
        }

        public string GetCurrentUrlWithoutQueryString()
        {
            return PathHelper.GetCurrentUrlWithoutQueryString();
        }

        /// <summary>
        /// The params array lets callers list any number of query keys to leave out, or none.
        /// </summary>
        public string GetQueryString(params string[] exclude)
        {
            return PathHelper.GetQueryString(exclude);
        }

        public string GetRelativeUrl()
        {
            return PathHelper.GetRelativeUrl();
        }

        public string ToAbsolute(string url)
        {
            return PathHelper.ToAbsolute(url);
        }

        public string GetProtocolAndDomain()
        {
            return PathHelper.GetProtocolAndDomain();
        }

        public bool IsRelativeUrl(string path)
        {
            return PathHelper.IsRelativeUrl(path);
        }

        public string GenerateReturnUrl(string url)
        {
            return PathHelper.GenerateReturnUrl(url);
        }

        /// <summary>
        /// When def is not given, "/" is passed on as the fallback.
        /// </summary>
        public string DecodeReturnUrl(string encodedUrl, string def = "/")
        {
            return PathHelper.DecodeReturnUrl(encodedUrl, def);
        }
    }
}
