/*
 * Computes the distance between two points in miles by turning each LatLng into a GeoCoordinate
 * and converting the metres that GetDistanceTo returns.
 */
using Zalrivel.Sitefinity.Utils.Locations.Interfaces;
using System;
using System.Device.Location;

namespace Zalrivel.Sitefinity.Utils.Locations
{
    public class LocationDistanceCalculator : ILocationDistanceCalculator
    {
        public double GetDistance(LatLng location1, LatLng location2)
        {
            location1 = location1 ?? throw new ArgumentNullException(nameof(location1));
            location2 = location2 ?? throw new ArgumentNullException(nameof(location2));

            // GeoCoordinate rejects a latitude outside -90..90 or a longitude outside -180..180
            // with ArgumentOutOfRangeException.
            var loc1 = new GeoCoordinate(location1.Lat, location1.Lng);
            var loc2 = new GeoCoordinate(location2.Lat, location2.Lng);

            // One international mile is 1609.344 metres, so 16093.44 m becomes 10.0.
            return loc1.GetDistanceTo(loc2) / 1609.344;
        }
    }
}
