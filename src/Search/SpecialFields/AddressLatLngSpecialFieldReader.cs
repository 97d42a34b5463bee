/*
 * Indexes an address field's coordinates as one JSON-encoded LatLng for fields ending in
 * _AddrLatLng, with IndexDataType reporting LatLng. Encoding goes through the injected
 * IJsonProvider, which is required at construction. The default is an encoded LatLng of 0,0, so an
 * item with neither coordinate set indexes the same as one placed at 0,0.
 */
using System;
using Zalrivel.Sitefinity.Utils.Locations;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Telerik.Sitefinity.GeoLocations.Model;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search.SpecialFields
{
    public class AddressLatLngSpecialFieldReader : AddressSpecialFieldReader, IIndexSpecialFieldReader
    {
        #region Members

        private readonly IJsonProvider _json;

        #endregion

        #region Properties

        public override string Suffix
        {
            get
            {
                return "_AddrLatLng";
            }
        }

        public override Type IndexDataType
        {
            get
            {
                return typeof(LatLng);
            }
        }

        #endregion

        #region Constructor

        public AddressLatLngSpecialFieldReader(IJsonProvider json)
        {
            // A null provider fails here, so GetDefault and GetValue can rely on it being set.
            _json = json ?? throw new ArgumentNullException("json");
        }

        #endregion

        public object GetDefault()
        {
            return _json.Encode(new LatLng
            {
                Lat = 0,
                Lng = 0
            });
        }

        public object GetValue(string field, WrapperObject wrapperObject, object dataItem)
        {
            var address = GetAddress(field, dataItem);
            // Unlike GetDefault, an item without a readable address gives null rather than encoded
            // 0,0.
            if (address == null)
            {
                return null;
            }

            // Each missing coordinate falls back to 0 on its own, so Latitude 51.5 with no
            // Longitude encodes as Lat 51.5, Lng 0.
            var latLng = new LatLng
            {
                Lat = address.Latitude ?? 0,
                Lng = address.Longitude ?? 0
            };

            return _json.Encode(latLng);
        }
    }
}
