/*
 * Converts a full URL to its URL name, and a PageNode to its URL.
 */
using Telerik.Sitefinity.Pages.Model;

namespace Zalrivel.Sitefinity.Utils.Pages.Interfaces
{
    public interface IPageUrlHelper
    {
        string GetUrlNameFromFullUrl(string fullUrl);
        string GetUrlFromPageNode(PageNode node);
    }
}
