/*
 * Creates Sitefinity search IQueryBuilder instances on demand.
 */
using Telerik.Sitefinity.Services.Search;

namespace Zalrivel.Sitefinity.Utils.Search.Interfaces
{
    public interface IQueryBuilderFactory
    {
        IQueryBuilder CreateQueryBuilder();
    }
}
