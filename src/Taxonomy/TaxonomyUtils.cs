/*
 * Looks up flat taxonomies by name, and their taxa, through a TaxonomyManager taken from the
 * manager factory at construction.
 */
using System.Collections.Generic;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Taxonomy.Interfaces;
using Telerik.Sitefinity.Taxonomies;
using Telerik.Sitefinity.Taxonomies.Model;
using Zalrivel.Sitefinity.Utils.Managers.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Taxonomy
{
    public class TaxonomyUtils : ITaxonomyUtils
    {
        private readonly TaxonomyManager _taxonomyManager;
        public TaxonomyUtils(ISitefinityManagerFactory sitefinityManagerFactory)
        {
            _taxonomyManager = sitefinityManagerFactory.GetManager<TaxonomyManager>();
        }

        public IQueryable<FlatTaxon> GetFlatTaxaByTaxonomyName(string taxonomyName)
        {
            var taxonomy = this.GetTaxonomyByName(taxonomyName);
            // An unknown name gives an empty in-memory query instead of null, so callers can chain
            // LINQ without a null check.
            if (taxonomy == null)
            {
                return new List<FlatTaxon>().AsQueryable();
            }

            return _taxonomyManager.GetTaxa<FlatTaxon>().Where(x => x.TaxonomyId == taxonomy.Id);
        }

        public ITaxonomy GetTaxonomyByName(string name)
        {
            // Only flat taxonomies are searched, and when several share the name, the first one
            // returned is used.
            return _taxonomyManager.GetTaxonomies<FlatTaxonomy>().FirstOrDefault(x => x.Name == name);
        }
    }
}
