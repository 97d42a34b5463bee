/*
 * Plain holder of a latitude and longitude pair used for distance calculations.
 */
namespace Zalrivel.Sitefinity.Utils.Locations
{
    public class LatLng
    {
        public double Lat { get; set; }

        public double Lng { get; set; }
    }
}
