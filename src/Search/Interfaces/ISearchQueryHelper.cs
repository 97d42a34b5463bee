/*
 * Derives a SearchFilter from a given ISearchQuery.
 */
using Telerik.Sitefinity.Services.Search;

namespace Zalrivel.Sitefinity.Utils.Search.Interfaces
{
    public interface ISearchQueryHelper
    {
        SearchFilter GetFilter(ISearchQuery query);
    }
}
