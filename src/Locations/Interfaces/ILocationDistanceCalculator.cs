/*
 * Declares one operation: the distance between two LatLng points, returned as a double.
 */
namespace Zalrivel.Sitefinity.Utils.Locations.Interfaces
{
	public interface ILocationDistanceCalculator
	{
		double GetDistance(LatLng location1, LatLng location2);
	}
}
