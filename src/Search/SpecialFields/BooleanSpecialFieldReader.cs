/*
 * Indexes the named dynamic field of the item as a bool for fields ending in _Bool. After the
 * argument checks, the suffix is stripped to get the real field name. Items without dynamic fields
 * and any read that throws give false, the same as GetDefault, so every normal return is a real
 * bool.
 */
using System;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class BooleanSpecialFieldReader : SpecialFieldReaderBase, IIndexSpecialFieldReader
    {
        public override string Suffix
        {
            get
            {
                return "_Bool";
            }
        }

        public override Type IndexDataType
        {
            get
            {
                return typeof(bool);
            }
        }

        public object GetDefault()
        {
            return false;
        }

        public object GetValue(string field, WrapperObject wrapperObject, object dataItem)
        {
            // A blank field, or a null wrapper or item, throws rather than falling back to false.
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

            // For example, Featured_Bool reads the dynamic field Featured.
            var dynamicField = GetRealName(field);

            var dynamicModel = dataItem as IDynamicFieldsContainer;
            if (dynamicModel == null)
            {
                return false;
            }

            try
            {
                // If this read throws for any reason, the exception is dropped and false is
                // returned below.
                return dynamicModel.GetValue<bool>(dynamicField);
            }
            catch
            {
            }

            return false;
        }
    }
}
