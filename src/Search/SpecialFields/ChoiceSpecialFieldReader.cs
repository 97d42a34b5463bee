/*
 * Indexes a single-choice dynamic field as the chosen option's persisted value, for fields ending
 * in _Choice. The suffix is stripped to find the field, and the value is read as a ChoiceOption.
 * Missing dynamic fields and failed reads give an empty string.
 */
using System;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class ChoiceSpecialFieldReader : SpecialFieldReaderBase, IIndexSpecialFieldReader
    {
        public override string Suffix
        {
            get
            {
                return "_Choice";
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
            // A blank field, or a null wrapper or item, throws rather than giving the empty-string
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

            // For example, Size_Choice reads the dynamic field Size.
            var dynamicField = GetRealName(field);

            var dynamicModel = dataItem as IDynamicFieldsContainer;
            if (dynamicModel == null)
            {
                // An item without dynamic fields gives the default.
                return GetDefault();
            }

            try
            {
                var rawValue = dynamicModel.GetValue<Telerik.Sitefinity.DynamicModules.Model.ChoiceOption>(dynamicField);

                // If the read gives null, dereferencing it throws and the catch returns an empty
                // string. A present option whose PersistedValue is null is returned as null.
                return rawValue.PersistedValue;
            }
            catch
            {
                return "";
            }
        }
    }
}
