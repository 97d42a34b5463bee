/*
 * Mirrors the static System.Web.HttpUtility helpers as instance members, one for one by name and
 * parameters. They cover HTML, attribute, JavaScript-string and URL encoding and decoding, plus
 * query-string parsing.
 */
using System;

using System.Text;
using System.Collections.Specialized;
using System.IO;

using System.Web;

namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    [System.Obsolete("Use .net class instead")]
    public interface IHttpUtilityWrapper
    {
        /// <summary>
        /// The void overloads that take a TextWriter write their result to output instead of
        /// returning it.
        /// </summary>
        string HtmlAttributeEncode(string s);

        void HtmlAttributeEncode(string s, System.IO.TextWriter output);

        string HtmlDecode(string s);

        void HtmlDecode(string s, System.IO.TextWriter output);

        string HtmlEncode(string s);

        string HtmlEncode(object value);

        void HtmlEncode(string s, System.IO.TextWriter output);

        string JavaScriptStringEncode(string value);

        /// <summary>
        /// addDoubleQuotes chooses whether the encoded result is wrapped in double quotes.
        /// </summary>
        string JavaScriptStringEncode(string value, bool addDoubleQuotes);

        NameValueCollection ParseQueryString(string query);

        NameValueCollection ParseQueryString(string query, System.Text.Encoding encoding);

        /// <summary>
        /// offset and count select the slice of bytes to decode.
        /// </summary>
        string UrlDecode(byte[] bytes, int offset, int count, System.Text.Encoding e);

        string UrlDecode(string str);

        string UrlDecode(string str, System.Text.Encoding e);

        string UrlDecode(byte[] bytes, System.Text.Encoding e);

        byte[] UrlDecodeToBytes(byte[] bytes, int offset, int count);

        byte[] UrlDecodeToBytes(byte[] bytes);

        byte[] UrlDecodeToBytes(string str, System.Text.Encoding e);

        byte[] UrlDecodeToBytes(string str);

        string UrlEncode(string str);

        string UrlEncode(string str, System.Text.Encoding e);

        string UrlEncode(byte[] bytes);

        /// <summary>
        /// As in decoding, offset and count pick the part of the array to encode.
        /// </summary>
        string UrlEncode(byte[] bytes, int offset, int count);

        byte[] UrlEncodeToBytes(string str);

        byte[] UrlEncodeToBytes(byte[] bytes, int offset, int count);

        byte[] UrlEncodeToBytes(byte[] bytes);

        byte[] UrlEncodeToBytes(string str, System.Text.Encoding e);

        /// <summary>
        /// UrlPathEncode targets the path part of a URL, unlike the query-value encoding of
        /// UrlEncode.
        /// </summary>
        string UrlPathEncode(string str);

    }
}
