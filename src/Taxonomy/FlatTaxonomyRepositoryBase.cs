using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Taxonomies;
using Telerik.Sitefinity.Taxonomies.Model;
using Zalrivel.Sitefinity.Utils.Managers.Interfaces;
using Zalrivel.Sitefinity.Utils.Taxonomy.Interfaces;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Taxonomy 
{
    /// <summary>
    /// Implements methods from ITaxonomyRepositoryBase for FlatTaxonomy implementations. Flat taxonomies are used in classifying content, such as tags and categories. For more information, see:
    /// http://www.sitefinity.com/developer-network/documentation/multisite-editorial-work-on-content/content-for-the-website/about-content/working-with-flat-taxonomies
    /// </summary>
    public abstract class FlatTaxonomyRepositoryBase : TaxonomyRepositoryBase, IFlatTaxonomyRepositoryBase
    {
        private readonly TaxonomyManager _taxonomyManager;
        private readonly ITaxonomyUtils _taxonomyUtils;
        private readonly IStringHelper _stringHelper;

        /// <summary>
        /// The taxonomy manager is taken from the factory once and kept for the life of this
        /// repository.
        /// </summary>
        public FlatTaxonomyRepositoryBase(ISitefinityManagerFactory sitefinityManagerFactory, ITaxonomyUtils taxonomyUtils, IStringHelper stringHelper)
        {
            _taxonomyManager = sitefinityManagerFactory.GetManager<TaxonomyManager>();
            _taxonomyUtils = taxonomyUtils;
            _stringHelper = stringHelper;
        }

        /// <summary>
        /// Gets the taxa ( i.e. topics/categories ) associated with the taxonomy
        /// </summary>
        /// <returns>An IList of FlatTaxons</returns>
        public virtual IList<FlatTaxon> GetAllTaxa()
        {
            // Returns an empty list when no flat taxonomy has this TaxonomyName.
            return _taxonomyUtils.GetFlatTaxaByTaxonomyName(TaxonomyName)
                .ToList();
        }

        /// <summary>
        /// Gets the class' taxonomy based off it's TaxonomyName
        /// </summary>
        /// <returns>A FlatTaxonomy object</returns>
        public virtual FlatTaxonomy GetTaxonomy()
        {
            // Throws InvalidCastException if the found taxonomy is not a FlatTaxonomy.
            return (FlatTaxonomy)_taxonomyUtils.GetTaxonomyByName(this.TaxonomyName);
        }

        /// <summary>
        /// Creates a taxon in sitefinity, but does NOT save changes. Requires saving in sitefinity.
        /// </summary>
        /// <param name="name">The name of the taxon.</param>
        /// <returns>A FlatTaxon object</returns>
        public virtual FlatTaxon CreateTaxon(string name)
        {
            // Whitespace-only names are rejected as well as null and empty ones.
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentNullException(nameof(name));

            // Name and UrlName share the URL-safe form of the name, while Title keeps the name as
            // given.
            Lstring urlName = new Lstring(_stringHelper.TransformForUrl(name));

            // The taxon is created through the kept manager, so SaveChanges on this repository is
            // what stores it.
            FlatTaxon taxon = _taxonomyManager.CreateTaxon<FlatTaxon>();
            taxon.Title = name;
            taxon.Name = urlName;
            taxon.UrlName = urlName;
            // Attached to this repository's taxonomy, which GetTaxon and GetAllTaxa filter by.
            taxon.Taxonomy = GetTaxonomy();

            return taxon;
        }

        /// <summary>
        /// Wraps Sitefinity's SaveChanges method.
        /// </summary>
        public virtual void SaveChanges()
        {
            // Saves every pending change on the shared taxonomy manager, not only taxa made here.
            _taxonomyManager.SaveChanges();
        }

        /// <summary>
        /// Gets a taxon of this taxonomy by its id.
        /// </summary>
        /// <param name="id">The id of the taxon</param>
        /// <returns>A FlatTaxon or null, if there is no taxon with that id.</returns>
        public FlatTaxon GetTaxon(Guid id)
        {
            // Returns null both when the id is unknown and when it belongs to another taxonomy.
            return _taxonomyUtils.GetFlatTaxaByTaxonomyName(TaxonomyName)
                .FirstOrDefault(x => x.Id == id);
        }
    }
}
