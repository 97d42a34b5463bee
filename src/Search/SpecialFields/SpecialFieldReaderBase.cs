/*
 * Base for the special field readers. Each subclass names a Suffix, and the base uses it to
 * recognize its fields through IsType and to recover the underlying field name through
 * GetRealName. IndexDataType defaults to string unless a reader overrides it.
 */
using System;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public abstract class SpecialFieldReaderBase
    {
        public abstract string Suffix { get; }

        public virtual Type IndexDataType
        {
            get
            {
                return typeof(string);
            }
        }

        public virtual string GetRealName(string field)
        {
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentNullException("field");
            }

            // Removes exactly Suffix.Length characters from the end without checking that they
            // match, so Price_Double becomes Price. A name shorter than the suffix makes Substring
            // throw ArgumentOutOfRangeException.
            return field.Substring(0, field.Length - Suffix.Length);
        }

        public virtual bool IsType(string field)
        {
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentNullException("field");
            }

            // This EndsWith overload is case-sensitive and uses the current culture, so
            // Price_double does not match _Double.
            return field.EndsWith(Suffix);
        }
    }
}
