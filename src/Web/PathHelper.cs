using System;
using System.Linq;
using System.Text;
using System.Web;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public static class PathHelper
    {
        /// <summary>
        /// Case-insensitive compare of the path against the current app-relative URL; null is never
        /// a match.
        /// </summary>
        public static bool IsRelativeUrl(string path)
        {
            if (path == null) return false;
            return GetRelativeUrl().ToLower() == path.ToLower();
        }

        public static string GetRelativeUrl()
        {
            // Requires a current HTTP request; the query string is not part of the compared path.
            var absPath = HttpContext.Current.Request.Url.AbsolutePath;
            // Made relative to the application root, so "/app/news/item" under application "/app"
            // becomes "/news/item".
            var appRelPath = (VirtualPathUtility.MakeRelative("~", absPath)).Trim();
            var relativePath = "/" + appRelPath;

            return relativePath;
        }

        public static string GetProtocolAndDomain()
        {
            // Uses the Host header as sent, including any port.
            var siteRoot = (HttpContext.Current.Request.IsSecureConnection ? "https" : "http") + "://" + HttpContext.Current.Request.ServerVariables["HTTP_HOST"];
            return siteRoot;
        }

        public static string GetCurrentUrl()
        {
            return HttpContext.Current.Request.Url.PathAndQuery;
        }

        public static string GetCurrentUrlWithoutQueryString()
        {
            return HttpContext.Current.Request.Url.AbsolutePath;
        }

        /// <summary>
        /// Кодирует URL в base64
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GenerateReturnUrl(string url)
        {
            // Plain Base64, which may contain '+', '/' and '=', so it still needs URL encoding
            // inside a query string.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(url));
        }

        /// <summary>
        /// Декодирует URL
        /// </summary>
        /// <param name="encodedUrl"></param>
        /// <returns></returns>
        public static string DecodeReturnUrl(string encodedUrl, string def = "/")
        {
            // Empty input and any invalid Base64 fall back to def.
            if (string.IsNullOrWhiteSpace(encodedUrl)) return def;

            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(encodedUrl));
            }
            catch
            {
                return def;
            }
        }
        /// <summary>
        /// Создает строку запроса. Все параметры запроса добавляются. Кроме тех, что переданы в метод.
        /// Используется для создания ссылки на текущую страницу. 
        /// К примеру, ссылка на страницу 1001. Только так можно узнать строку запроса без ?
        /// </summary>
        /// <param name="exclude"></param>
        /// <returns></returns>
        public static string GetQueryString(params string[] exclude)
        {
            var context = HttpContext.Current;

            var lcExclude = exclude.Select(x => x.ToLower()).ToList();
            // Value-less parameters ("?flag") have a null key and are written back bare; a repeated
            // key is written once for each of its values. Keys and values are URL-encoded.
            var keys = context.Request.QueryString.AllKeys.Where(x => x == null || !lcExclude.Contains(x.ToLower())).ToList();
            var sb = new StringBuilder();
            var isFirst = true;

            foreach (var key in keys)
            foreach (var value in context.Request.QueryString.GetValues(key))
            {
                if (!isFirst)
                {
                    sb.Append("&");
                }

                if (key != null)
                {
                    sb.Append(HttpUtility.UrlEncode(key));
                    sb.Append("=");
                }
                sb.Append(HttpUtility.UrlEncode(value));

                if (isFirst)
                    isFirst = false;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Converts the value of a virtual (relative) path to an application absolute path.
        /// Возможно, поможет решить проблему с путями в системе.
        /// </summary>
        /// <param name="url">Путь, который необходимо преобразовать в абсолютный.</param>
        /// <returns>Преобразованный абсолютный путь</returns>
        public static string ToAbsolute(string url)
        {
            // Throws for paths that are not app-relative or rooted, such as "news/item".
            return System.Web.VirtualPathUtility.ToAbsolute(url);
        }
    }
}
