/*
 * Makes sure a query's filter is an AND group that the caller can add clauses to, creating one
 * when there is none.
 */
using Zalrivel.Sitefinity.Utils.Search.Interfaces;
using Telerik.Sitefinity.Services.Search;

namespace Zalrivel.Sitefinity.Utils.Search
{
    public class SearchQueryHelper : ISearchQueryHelper
    {
        public SearchFilter GetFilter(ISearchQuery query)
        {
            if (query.Filter == null)
            {
                query.Filter = new SearchFilter()
                {
                    Operator = QueryOperator.And
                };
            }
            else if (query.Filter.Operator == QueryOperator.Or)
            {
                // Wrap
                var temp = new SearchFilter() { Operator = QueryOperator.And };
                // The existing OR filter becomes one child of the new AND group, so later clauses
                // are ANDed with the whole OR group instead of joining its alternatives.
                temp.AddFilter(query.Filter);
                query.Filter = temp;
            }

            return (SearchFilter)query.Filter;
        }
    }
}
