/*
 * Indexes a multi-choice dynamic field as an array of the options' persisted values, for fields
 * ending in _ChoiceList. The suffix is stripped to find the field, and the value is read as
 * ChoiceOption[] and projected to PersistedValue. Missing dynamic fields, and any failure in the
 * read or the projection, give an empty array.
 */
using System;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class ChoiceListSpecialFieldReader : SpecialFieldReaderBase, IIndexSpecialFieldReader
    {
        public override string Suffix
        {
            get
            {
                return "_ChoiceList";
            }
        }

        public override Type IndexDataType
        {
            get
            {
                return typeof(string[]);
            }
        }

        public object GetDefault()
        {
            return new string[] { };
        }

        public object GetValue(string field, WrapperObject wrapperObject, object dataItem)
        {
            // A blank field, or a null wrapper or item, throws rather than giving the empty array.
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

            // For example, Colors_ChoiceList reads the dynamic field Colors.
            var dynamicField = GetRealName(field);

            var dynamicModel = dataItem as IDynamicFieldsContainer;
            if (dynamicModel == null)
            {
                // An item without dynamic fields gives the default.
                return GetDefault();
            }

            try
            {
                var rawValue = dynamicModel.GetValue<Telerik.Sitefinity.DynamicModules.Model.ChoiceOption[]>(dynamicField);
                // Values keep the order of the stored options. A null array or a null option
                // throws inside the try and so ends as an empty array below.
                return rawValue.Select(x => x.PersistedValue).ToArray();
            }
            catch
            {
                return new string[] { };
            }
        }
    }
}
