/*
 * Wraps taxonomy storage behind an interface. It queries taxonomies and taxa generically, creates
 * them with or without a chosen id, and deletes them either whole or for one culture. Changes are
 * committed through SaveChanges. The generic members accept only reference types that implement
 * ITaxonomy or ITaxon.
 */
using System;
using System.Globalization;
using System.Linq;
using Telerik.Sitefinity.Taxonomies.Model;

namespace Zalrivel.Sitefinity.Utils.Taxonomy.Interfaces
{
    [System.Obsolete("Use sitefinity manager instead.")]
    public interface ITaxonomyManagerWrapper
    {
        HierarchicalTaxonomy GetCategories();

        /// <summary>
        /// The two name-based lookups are themselves marked obsolete. ITaxonomyUtils declares both
        /// with the same signatures.
        /// </summary>
        [System.Obsolete("Use ITaxonomyUtils instead")]
        IQueryable<FlatTaxon> GetFlatTaxaByTaxonomyName(string taxonomyName);

        IQueryable<TTaxonomy> GetTaxonomies<TTaxonomy>() where TTaxonomy : class, ITaxonomy;

        IQueryable<TTaxon> GetTaxa<TTaxon>() where TTaxon : class, ITaxon;

        ITaxonomy GetTaxonomy(Guid id);

        [System.Obsolete("Use ITaxonomyUtils instead")]
        ITaxonomy GetTaxonomyByName(string name);

        TTaxonomy GetTaxonomy<TTaxonomy>(Guid id) where TTaxonomy : class, ITaxonomy;

        TTaxon CreateTaxon<TTaxon>() where TTaxon : class, ITaxon;

        TTaxon CreateTaxon<TTaxon>(Guid id) where TTaxon : class, ITaxon;

        TTaxonomy CreateTaxonomy<TTaxonomy>() where TTaxonomy : class, ITaxonomy;

        TTaxonomy CreateTaxonomy<TTaxonomy>(Guid id) where TTaxonomy : class, ITaxonomy;

        void Delete(ITaxonomy taxonomy);

        void Delete(ITaxonomy taxonomy, CultureInfo language);

        void Delete(ITaxon taxon, CultureInfo language);

        void Delete(ITaxon taxon);

        void SaveChanges();
    }
}
