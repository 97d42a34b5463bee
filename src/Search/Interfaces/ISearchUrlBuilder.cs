/*
 * Returns a URL string for an arbitrary data item.
 */
namespace Zalrivel.Sitefinity.Utils.Search.Interfaces
{
    public interface ISearchUrlBuilder
    {
        string GetUrl(object dataItem);
    }
}
