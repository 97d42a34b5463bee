/*
 * Base for repositories that each name the one taxonomy they work on through TaxonomyName.
 */
using Zalrivel.Sitefinity.Utils.Taxonomy.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Taxonomy 
{
    public abstract class TaxonomyRepositoryBase : ITaxonomyRepositoryBase
    {
        public abstract string TaxonomyName { get; }
    }
}
