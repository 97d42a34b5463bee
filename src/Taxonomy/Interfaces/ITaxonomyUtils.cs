/*
 * Name-based taxonomy lookups with the same signatures as the obsolete members on
 * ITaxonomyManagerWrapper.
 */
using System.Linq;
using Telerik.Sitefinity.Taxonomies.Model;

namespace Zalrivel.Sitefinity.Utils.Taxonomy.Interfaces
{
    public interface ITaxonomyUtils
    {
        IQueryable<FlatTaxon> GetFlatTaxaByTaxonomyName(string taxonomyName);

        ITaxonomy GetTaxonomyByName(string name);
    }
}
