/*
 * Indexes a dynamic field as an int for fields ending in _Int. GetDefault is null, and items
 * without dynamic fields and failing reads also give null, so an unset number is not indexed as 0.
 */
using System;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class IntSpecialFieldReader : SpecialFieldReaderBase, IIndexSpecialFieldReader
    {
        public override string Suffix
        {
            get
            {
                return "_Int";
            }
        }

        public override Type IndexDataType
        {
            get
            {
                return typeof(int);
            }
        }

        public object GetDefault()
        {
            return null;
        }

        public object GetValue(string field, WrapperObject wrapperObject, object dataItem)
        {
            // A blank field, or a null wrapper or item, throws instead of giving null.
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

            // For example, Rank_Int reads the dynamic field Rank.
            var dynamicField = GetRealName(field);

            var dynamicModel = dataItem as IDynamicFieldsContainer;
            if (dynamicModel == null)
            {
                return null;
            }

            try
            {
                // Boxing the int? gives a plain int when set and null when not; if the read
                // throws, the exception is dropped and null is returned below.
                return dynamicModel.GetValue<int?>(dynamicField);
            }
            catch
            {
            }

            return null;
        }
    }
}
