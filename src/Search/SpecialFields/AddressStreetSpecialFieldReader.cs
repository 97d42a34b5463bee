/*
 * Indexes the street of an address field as a trimmed string for fields ending in _AddrStreet.
 */
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class AddressStreetSpecialFieldReader : AddressSpecialFieldReader, IIndexSpecialFieldReader
    {
        #region Properties

        public override string Suffix
        {
            get
            {
                return "_AddrStreet";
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
            var street = address == null ? "" : address.Street;

            // A missing address and a null or blank street both give an empty string, so the index
            // never gets null from this reader.
            return !string.IsNullOrWhiteSpace(street) ? street.Trim() : "";
        }
    }
}
