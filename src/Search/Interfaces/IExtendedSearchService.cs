/*
 * Search extras for Sitefinity search: a distance-based geolocation clause added to a
 * SearchFilter, and a geolocation sort term built from a reference point. Autocomplete returns up
 * to top suggestions, five by default, optionally limited to the given fields.
 */
using System.Collections.Generic;
using Zalrivel.Sitefinity.Utils.Locations;
using Telerik.Sitefinity.Services.Search;

namespace Zalrivel.Sitefinity.Utils.Search.Interfaces
{
    public interface IExtendedSearchService
    {
        void AddGeolocationClause(SearchFilter filter, LatLng referenceLocation, string locationField, double distanceInKm, FilterOperator filterOperator);
        string GetGeolocationSortTerm(LatLng referenceLocation, string locationField);
        IList<string> Autocomplete(string searchString, string indexName, int top = 5, IList<string> searchFields = null);
    }
}
