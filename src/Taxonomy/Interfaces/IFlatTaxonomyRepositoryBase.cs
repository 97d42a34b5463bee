/*
 * Contract for a repository over one flat taxonomy, named by the inherited TaxonomyName, that
 * lists, creates and fetches its taxa.
 */
using System;
using System.Collections.Generic;
using Telerik.Sitefinity.Taxonomies.Model;

namespace Zalrivel.Sitefinity.Utils.Taxonomy.Interfaces
{
    public interface IFlatTaxonomyRepositoryBase : ITaxonomyRepositoryBase
    {
        IList<FlatTaxon> GetAllTaxa();

        FlatTaxonomy GetTaxonomy();

        FlatTaxon CreateTaxon(string name);

        FlatTaxon GetTaxon(Guid id);

        void SaveChanges();
    }
}
