/*
 * Indexes the item's own UrlName through IHasUrlName for fields ending in _UrlName, not a dynamic
 * field. Items without a UrlName give an empty string.
 */
using System;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class UrlNameSpecialFieldReader : SpecialFieldReaderBase, IIndexSpecialFieldReader
    {
        public override string Suffix
        {
            get
            {
                return "_UrlName";
            }
        }

        public object GetDefault()
        {
            return "";
        }

        public object GetValue(string field, WrapperObject wrapperObject, object dataItem)
        {
            // A blank field, or a null wrapper or item, throws even though only the item is read.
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

            var dynamicField = GetRealName(field);

            var hasUrlName = dataItem as IHasUrlName;
            if (hasUrlName == null)
            {
                return "";
            }

            // The UrlName is returned without the trimming that the string-typed dynamic-field
            // readers apply.
            return hasUrlName.UrlName;
        }
    }
}
