/*
 * Indexes the upper-cased first letter of a text dynamic field for fields ending in _Glossary, for
 * grouping items alphabetically. The suffix is stripped to find the field, and the value is read
 * as an Lstring. A blank value or a failed read gives an empty string, while items without dynamic
 * fields give null.
 */
using System;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class GlossarySpecialFieldReader : SpecialFieldReaderBase, IIndexSpecialFieldReader
    {
        public override string Suffix
        {
            get
            {
                return "_Glossary";
            }
        }

        public override Type IndexDataType
        {
            get
            {
                return typeof(string);
            }
        }

        public object GetDefault()
        {
            return "";
        }

        public object GetValue(string field, WrapperObject wrapperObject, object dataItem)
        {
            // A blank field, or a null wrapper or item, throws instead of giving a default.
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentNullException("field");
            }

            if (wrapperObject == null)
            {
                throw new ArgumentNullException("wrapperObject");
            }

            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            // For example, Term_Glossary reads the dynamic field Term.
            var dynamicField = GetRealName(field);

            var dynamicModel = dataItem as IDynamicFieldsContainer;
            if (dynamicModel == null)
            {
                return null;
            }

            try
            {
                var rawValue = dynamicModel.GetValue<Lstring>(dynamicField);
                // Leading spaces are trimmed before the first character is taken, so "  apple"
                // indexes as "A". ToUpper uses the current culture.
                return !string.IsNullOrWhiteSpace(rawValue) ? rawValue.ToString().Trim().Substring(0, 1).ToUpper() : "";
            }
            catch
            {
            }

            return "";
        }
    }
}
