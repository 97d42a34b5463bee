/*
 * Strips HTML-like tags from text and keeps the content between them.
 */
using Zalrivel.Sitefinity.Utils.Web.Interfaces;
using System;
using System.Text.RegularExpressions;

namespace Zalrivel.Sitefinity.Utils.Web
{
    /// <summary>
    /// Контекстная обработка разметки
    /// </summary>
    public class MarkupHelper : IMarkupHelper
    {
        public string StripHtml(string html)
        {
            if (html == null) return null;
            // Lazy matching removes each tag on its own, so "<b>a</b>" becomes "a"; Singleline
            // lets one tag span line breaks.
            return Regex.Replace(html, "<.*?>", string.Empty, RegexOptions.Singleline);
        }
    }
}
