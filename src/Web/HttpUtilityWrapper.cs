/*
 * Exposes the static HttpUtility encoding and decoding methods through an instance interface, so
 * callers can depend on the interface and substitute it. Every method forwards its arguments
 * unchanged to the HttpUtility overload with the same parameters. No method adds checks, caching
 * or state.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Web
{
    [Obsolete("Use .net class instead")]
    public class HttpUtilityWrapper : IHttpUtilityWrapper
    {
        #region IHTMLEncoding

        /// <summary>
        /// Encodes only characters that matter inside a quoted attribute value, such as double
        /// quotes, ampersands and less-than signs.
        /// </summary>
        public string HtmlAttributeEncode(string s)
        {
            return HttpUtility.HtmlAttributeEncode(s);
        }

        /// <summary>
        /// Writes the encoded text to the given writer instead of returning it.
        /// </summary>
        public void HtmlAttributeEncode(string s, TextWriter output)
        {
            HttpUtility.HtmlAttributeEncode(s, output);
        }

        public string HtmlDecode(string s)
        {
            return HttpUtility.HtmlDecode(s);
        }

        public void HtmlDecode(string s, TextWriter output)
        {
            HttpUtility.HtmlDecode(s, output);
        }

        public string HtmlEncode(string s)
        {
            return HttpUtility.HtmlEncode(s);
        }

        /// <summary>
        /// The object overload lets HttpUtility return IHtmlString values as their HTML string
        /// without encoding them again.
        /// </summary>
        public string HtmlEncode(object value)
        {
            return HttpUtility.HtmlEncode(value);
        }

        public void HtmlEncode(string s, TextWriter output)
        {
            HttpUtility.HtmlEncode(s, output);
        }

        /// <summary>
        /// Escapes the value for use inside a JavaScript string literal without adding surrounding
        /// quotes.
        /// </summary>
        public string JavaScriptStringEncode(string value)
        {
            return HttpUtility.JavaScriptStringEncode(value);
        }

        /// <summary>
        /// With addDoubleQuotes true the escaped result is also wrapped in double quotes.
        /// </summary>
        public string JavaScriptStringEncode(string value, bool addDoubleQuotes)
        {
            return HttpUtility.JavaScriptStringEncode(value, addDoubleQuotes);
        }

        /// <summary>
        /// Decodes as UTF-8 and skips a leading question mark, so "?a=1&amp;b=2" gives keys a and
        /// b.
        /// </summary>
        public NameValueCollection ParseQueryString(string query)
        {
            return HttpUtility.ParseQueryString(query);
        }

        public NameValueCollection ParseQueryString(string query, Encoding encoding)
        {
            return HttpUtility.ParseQueryString(query, encoding);
        }

        /// <summary>
        /// Decodes count bytes starting at offset, then uses the given encoding to turn the decoded
        /// bytes into text.
        /// </summary>
        public string UrlDecode(byte[] bytes, int offset, int count, Encoding e)
        {
            return HttpUtility.UrlDecode(bytes, offset, count, e);
        }

        /// <summary>
        /// Decodes percent escapes as UTF-8 and turns plus signs into spaces, so "a+b%21" becomes
        /// "a b!".
        /// </summary>
        public string UrlDecode(string str)
        {
            return HttpUtility.UrlDecode(str);
        }

        public string UrlDecode(string str, Encoding e)
        {
            return HttpUtility.UrlDecode(str, e);
        }

        public string UrlDecode(byte[] bytes, Encoding e)
        {
            return HttpUtility.UrlDecode(bytes, e);
        }

        /// <summary>
        /// Returns raw decoded bytes without applying any text encoding.
        /// </summary>
        public byte[] UrlDecodeToBytes(byte[] bytes, int offset, int count)
        {
            return HttpUtility.UrlDecodeToBytes(bytes, offset, count);
        }

        public byte[] UrlDecodeToBytes(byte[] bytes)
        {
            return HttpUtility.UrlDecodeToBytes(bytes);
        }

        public byte[] UrlDecodeToBytes(string str, Encoding e)
        {
            return HttpUtility.UrlDecodeToBytes(str, e);
        }

        public byte[] UrlDecodeToBytes(string str)
        {
            return HttpUtility.UrlDecodeToBytes(str);
        }

        /// <summary>
        /// Encodes as UTF-8 and writes spaces as plus signs, so "a b" becomes "a+b".
        /// </summary>
        public string UrlEncode(string str)
        {
            return HttpUtility.UrlEncode(str);
        }

        public string UrlEncode(string str, Encoding e)
        {
            return HttpUtility.UrlEncode(str, e);
        }

        public string UrlEncode(byte[] bytes)
        {
            return HttpUtility.UrlEncode(bytes);
        }

        public string UrlEncode(byte[] bytes, int offset, int count)
        {
            return HttpUtility.UrlEncode(bytes, offset, count);
        }

        /// <summary>
        /// Same encoding as UrlEncode, returned as ASCII bytes instead of a string.
        /// </summary>
        public byte[] UrlEncodeToBytes(string str)
        {
            return HttpUtility.UrlEncodeToBytes(str);
        }

        public byte[] UrlEncodeToBytes(byte[] bytes, int offset, int count)
        {
            return HttpUtility.UrlEncodeToBytes(bytes, offset, count);
        }

        public byte[] UrlEncodeToBytes(byte[] bytes)
        {
            return HttpUtility.UrlEncodeToBytes(bytes);
        }

        public byte[] UrlEncodeToBytes(string str, Encoding e)
        {
            return HttpUtility.UrlEncodeToBytes(str, e);
        }

        /// <summary>
        /// Writes spaces as %20 rather than plus signs and leaves anything after a question mark
        /// unencoded.
        /// </summary>
        public string UrlPathEncode(string str)
        {
            return HttpUtility.UrlPathEncode(str);
        }
        #endregion
    }
}
