/*
 * Marks a property with the name of the search document field that SearchModelLoader copies into
 * it; a null or blank name throws.
 */
using System;

namespace Zalrivel.Sitefinity.Utils.Search
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SearchFieldAttribute : System.Attribute
    {
        public SearchFieldAttribute(string fieldName)
        {
            if (string.IsNullOrWhiteSpace(fieldName))
            {
                throw new ArgumentNullException(nameof(fieldName));
            }
            this.FieldName = fieldName;
        }

        public string FieldName { get; private set; }
    }
}
