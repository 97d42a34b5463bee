/*
 * Base contract exposing only the name of the taxonomy a repository works with.
 */
namespace Zalrivel.Sitefinity.Utils.Taxonomy.Interfaces
{
    public interface ITaxonomyRepositoryBase
    {
        string TaxonomyName { get; }
    }
}
