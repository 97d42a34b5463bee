/*
 * Carries a list of TModel results alongside a separately set count of all items matching the
 * query.
 */
using System.Collections.Generic;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public class SearchResultModel<TModel>
    {
        /// <summary>
        /// Number of total items matching query
        /// </summary>
        public int TotalItems { get; set; }

        public IList<TModel> Results { get; set; }
    }
}
