/*
 * Indexes a dynamic field as a DateTime for fields ending in _DT. GetDefault is null, and items
 * without dynamic fields and failing reads also give null, so an unset date stays null rather than
 * becoming some fixed date.
 */
using System;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class DateTimeSpecialFieldReader : SpecialFieldReaderBase, IIndexSpecialFieldReader
    {
        public override string Suffix
        {
            get
            {
                return "_DT";
            }
        }

        public override Type IndexDataType
        {
            get
            {
                return typeof(DateTime);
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

            // For example, EventDate_DT reads the dynamic field EventDate.
            var dynamicField = GetRealName(field);

            var dynamicModel = dataItem as Telerik.Sitefinity.Model.IDynamicFieldsContainer;
            if (dynamicModel == null)
            {
                return null;
            }

            try
            {
                // Reading as DateTime? and returning it as object boxes a value as a plain
                // DateTime and leaves a missing value as null.
                return dynamicModel.GetValue<DateTime?>(dynamicField);
            }
            catch
            {
                return null;
            }
        }
    }
}
