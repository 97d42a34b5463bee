/*
 * Indexes the id of the first DynamicContent item related through the named field, as a string,
 * for fields ending in _RelatedItemId. The suffix is stripped to find the relation, and the
 * related items are fetched. OriginalContentId is preferred, and the item's own Id is used only
 * when OriginalContentId is empty. No relation, no dynamic fields or a failed lookup gives an
 * empty string.
 */
using System;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Publishing;
using Telerik.Sitefinity.RelatedData;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class RelatedItemIdSpecialFieldReader : SpecialFieldReaderBase, IIndexSpecialFieldReader
    {
        public override string Suffix
        {
            get
            {
                return "_RelatedItemId";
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
            // A blank field, or a null wrapper or item, throws instead of giving the empty
            // default.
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

            // For example, Author_RelatedItemId reads the relation Author.
            var dynamicField = GetRealName(field);

            var dynamicModel = dataItem as IDynamicFieldsContainer;
            if (dynamicModel == null)
            {
                // An item without dynamic fields gives the default.
                return GetDefault();
            }

            try
            {
                // Only the first related item counts; further ones are ignored.
                var rawValue = dynamicModel.GetRelatedItems<DynamicContent>(dynamicField).FirstOrDefault();
                if (rawValue != null)
                {
                    // With Id A and OriginalContentId B, the result is B; only when
                    // OriginalContentId equals Guid.Empty does A stand in. The Guid is written in
                    // its default hyphenated form.
                    return (rawValue.OriginalContentId == Guid.Empty ? rawValue.Id : rawValue.OriginalContentId).ToString();
                }

                return "";
            }
            catch
            {
                // Any failure in the lookup gives an empty string, the same as having no relation.
                return "";
            }
        }
    }
}
