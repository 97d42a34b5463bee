/*
 * Indexes the state code of an address field as a trimmed string for fields ending in _AddrState.
 */
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class AddressStateSpecialFieldReader : AddressSpecialFieldReader, IIndexSpecialFieldReader
    {
        #region Properties

        public override string Suffix
        {
            get
            {
                return "_AddrState";
            }
        }

        #endregion

        public object GetDefault()
        {
            return "";
        }

        public object GetValue(string field, WrapperObject wrapperObject, object dataItem)
        {
            var address = GetAddress(field, dataItem);
            // Only StateCode is read. A missing address, or a null or blank code, gives an empty
            // string; any other value is trimmed.
            var stateCode = address == null ? "" : address.StateCode;

            return !string.IsNullOrWhiteSpace(stateCode) ? stateCode.Trim() : "";
        }
    }
}
