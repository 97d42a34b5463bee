/*
 * Delegates taxonomy and taxon creation, lookup, deletion and saving to the TaxonomyManager it is
 * given, and name-based flat taxonomy lookups to ITaxonomyUtils. The generic members are
 * implemented explicitly, so they can be called only through an ITaxonomyManagerWrapper reference.
 * Items created or deleted here are persisted only when SaveChanges is called on this same
 * wrapper, which saves the shared manager.
 */
using System;
using System.Globalization;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Taxonomy.Interfaces;
using Telerik.Sitefinity.Taxonomies;
using Telerik.Sitefinity.Taxonomies.Model;

namespace Zalrivel.Sitefinity.Utils.Taxonomy
{
    [Obsolete("Use sitefinity manager instead.")]
    public class TaxonomyManagerWrapper : ITaxonomyManagerWrapper
    {
        private readonly TaxonomyManager _taxonomyManager;
        private readonly ITaxonomyUtils _taxonomyUtils;
        /// <summary>
        /// GetCategories compares against this name exactly, searching only hierarchical
        /// taxonomies.
        /// </summary>
        public const string CategoriesTaxonomyName = "Categories";

        public TaxonomyManagerWrapper(TaxonomyManager taxonomyManager, ITaxonomyUtils taxonomyUtils)
        {
            _taxonomyManager = taxonomyManager ?? throw new ArgumentNullException("taxonomyManager");
            // Only the manager is null-checked; a null utils instance fails only when one of the
            // two name lookups is called.
            _taxonomyUtils = taxonomyUtils;
        }

        public HierarchicalTaxonomy GetCategories()
        {
            // Returns null when no hierarchical taxonomy has this name, and throws if more than
            // one does.
            return _taxonomyManager.GetTaxonomies<HierarchicalTaxonomy>().SingleOrDefault(x => x.Name == CategoriesTaxonomyName);
        }

        IQueryable<TTaxon> ITaxonomyManagerWrapper.GetTaxa<TTaxon>()
        {
            return _taxonomyManager.GetTaxa<TTaxon>();
        }

        IQueryable<TTaxonomy> ITaxonomyManagerWrapper.GetTaxonomies<TTaxonomy>()
        {
            return _taxonomyManager.GetTaxonomies<TTaxonomy>();
        }

        public ITaxonomy GetTaxonomy(Guid id)
        {
            return _taxonomyManager.GetTaxonomy(id);
        }

        TTaxonomy ITaxonomyManagerWrapper.GetTaxonomy<TTaxonomy>(Guid id)
        {
            return _taxonomyManager.GetTaxonomy<TTaxonomy>(id);
        }

        /// <summary>
        /// Gives the same result as ITaxonomyUtils, including an empty query when no flat taxonomy
        /// has that name.
        /// </summary>
        [Obsolete("Use ITaxonomyUtils instead")]
        public IQueryable<FlatTaxon> GetFlatTaxaByTaxonomyName(string taxonomyName)
        {
            return _taxonomyUtils.GetFlatTaxaByTaxonomyName(taxonomyName);
        }

        [Obsolete("Use ITaxonomyUtils instead")]
        public ITaxonomy GetTaxonomyByName(string name)
        {
            return _taxonomyUtils.GetTaxonomyByName(name);
        }

        TTaxon ITaxonomyManagerWrapper.CreateTaxon<TTaxon>()
        {
            return _taxonomyManager.CreateTaxon<TTaxon>();
        }

        TTaxon ITaxonomyManagerWrapper.CreateTaxon<TTaxon>(Guid id)
        {
            return _taxonomyManager.CreateTaxon<TTaxon>(id);
        }

        TTaxonomy ITaxonomyManagerWrapper.CreateTaxonomy<TTaxonomy>()
        {
            return _taxonomyManager.CreateTaxonomy<TTaxonomy>();
        }

        TTaxonomy ITaxonomyManagerWrapper.CreateTaxonomy<TTaxonomy>(Guid id)
        {
            return _taxonomyManager.CreateTaxonomy<TTaxonomy>(id);
        }

        public void Delete(ITaxonomy taxonomy)
        {
            _taxonomyManager.Delete(taxonomy);
        }

        public void Delete(ITaxonomy taxonomy, CultureInfo language)
        {
            _taxonomyManager.Delete(taxonomy, language);
        }

        public void Delete(ITaxon taxon, CultureInfo language)
        {
            _taxonomyManager.Delete(taxon, language);
        }

        public void Delete(ITaxon taxon)
        {
            _taxonomyManager.Delete(taxon);
        }

        public void SaveChanges()
        {
            _taxonomyManager.SaveChanges();
        }
    }
}
