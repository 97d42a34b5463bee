/*
 * Extension methods that read typed values out of a search result document's fields, returning an
 * empty list or null rather than throwing when a field is missing or does not parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Sitefinity.Services.Search.Data;

namespace Zalrivel.Sitefinity.Utils.Search
{
    public static class DocumentExtensions
    {
        public static List<Guid> GetGuidsFromStringArray(this IDocument document, string field)
        {
            // Null entries are dropped and the rest turned into strings; a missing field leaves
            // array null, which yields an empty list, never null.
            var array = ((object[])document.GetValue(field))?.Where(x => x != null).Select(x => x.ToString()).ToArray();

            var toReturn = new List<Guid>();

            if (array == null)
            {
                return toReturn;
            }

            foreach (var item in array)
            {
                if (Guid.TryParse(item, out var guid))
                {
                    toReturn.Add(guid);
                }
            }

            return toReturn;
        }

        // Get a date from an index
        public static DateTime? GetDateTime(this IDocument document, string field)
        {
            var asString = document.GetValue(field) as string;

            if (string.IsNullOrWhiteSpace(asString))
            {
                return null;
            }

            // Parsing uses the current culture; a parsed value of unspecified kind is treated as
            // local time by ToUniversalTime.
            if (!DateTime.TryParse(asString, out var toReturn))
            {
                return null;
            }

            return toReturn.ToUniversalTime();
        }
    }
}
