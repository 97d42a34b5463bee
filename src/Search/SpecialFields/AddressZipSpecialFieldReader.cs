/*
 * Indexes the postal code of an address field as a trimmed string for fields ending in _AddrZip.
 */
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class AddressZipSpecialFieldReader : AddressSpecialFieldReader, IIndexSpecialFieldReader
    {
        #region Properties

        public override string Suffix
        {
            get
            {
                return "_AddrZip";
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
            var zip = address == null ? "" : address.Zip;

            // A missing address and a null or blank Zip both give an empty string; otherwise
            // surrounding spaces are removed, so " 12345 " becomes "12345".
            return !string.IsNullOrWhiteSpace(zip) ? zip.Trim() : "";
        }
    }
}
