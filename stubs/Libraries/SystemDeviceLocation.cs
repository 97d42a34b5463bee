// Stand-in for System.Device.Location (System.Device.dll): GeoCoordinate with the
// (latitude, longitude) constructor and GetDistanceTo, the great-circle (haversine) distance in
// metres on a sphere of the earth's mean radius, 6,371,000 m.

namespace System.Device.Location
{
    public class GeoCoordinate
    {
        private const double EarthRadiusMetres = 6371000.0;

        private readonly double _latitude;
        private readonly double _longitude;

        public GeoCoordinate(double latitude, double longitude)
        {
            if (latitude < -90.0 || latitude > 90.0)
            {
                throw new ArgumentOutOfRangeException(nameof(latitude), latitude, "Latitude must be between -90 and 90.");
            }
            if (longitude < -180.0 || longitude > 180.0)
            {
                throw new ArgumentOutOfRangeException(nameof(longitude), longitude, "Longitude must be between -180 and 180.");
            }
            _latitude = latitude;
            _longitude = longitude;
        }

        public double GetDistanceTo(GeoCoordinate other)
        {
            if (other == null) throw new ArgumentNullException(nameof(other));
            if (double.IsNaN(_latitude) || double.IsNaN(_longitude) || double.IsNaN(other._latitude) || double.IsNaN(other._longitude))
            {
                throw new ArgumentException("The coordinate's latitude or longitude is not a number.");
            }

            double lat1 = ToRadians(_latitude);
            double lat2 = ToRadians(other._latitude);
            double dLat = lat2 - lat1;
            double dLng = ToRadians(other._longitude - _longitude);

            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return EarthRadiusMetres * c;
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}
