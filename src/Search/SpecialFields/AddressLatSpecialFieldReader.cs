/*
 * Indexes the latitude of an address field as a double for fields ending in _AddrLat, reading the
 * address through AddressSpecialFieldReader.GetAddress.
 */
using System;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class AddressLatSpecialFieldReader : AddressSpecialFieldReader, IIndexSpecialFieldReader
    {
        #region Properties

        public override string Suffix
        {
            get
            {
                return "_AddrLat";
            }
        }

        public override Type IndexDataType
        {
            get
            {
                return typeof(double);
            }
        }

        #endregion

        public object GetDefault()
        {
            // The default is 0.0, while GetValue gives null for a missing address, so the two
            // cases stay distinct.
            return 0.0;
        }

        public object GetValue(string field, WrapperObject wrapperObject, object dataItem)
        {
            var address = GetAddress(field, dataItem);

            // The cast makes both branches double?, so an address whose Latitude is unset also
            // returns null.
            return address == null ? (double?)null : address.Latitude;
        }
    }
}
