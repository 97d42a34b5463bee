/*
 * Indexes the city of an address field whose index name ends in _AddrCity, reading the address
 * through AddressSpecialFieldReader.GetAddress. IndexDataType is inherited, so the value is
 * reported as a string.
 */
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class AddressCitySpecialFieldReader : AddressSpecialFieldReader, IIndexSpecialFieldReader
    {
        public override string Suffix
        {
            get
            {
                return "_AddrCity";
            }
        }

        public object GetDefault()
        {
            return "";
        }

        public object GetValue(string field, WrapperObject wrapperObject, object dataItem)
        {
            var address = GetAddress(field, dataItem);
            var city = address == null ? "" : address.City;

            // A missing address and a blank city both become an empty string; anything else is
            // trimmed, so " Springfield " indexes as "Springfield".
            return !string.IsNullOrWhiteSpace(city) ? city.Trim() : "";
        }
    }
}
