/*
 * Looks up page nodes by URL name, by full URL, by other URLs, or by id. Only the URL-name lookup
 * returns IQueryable, since several nodes can match.
 */
using System;
using System.Linq;
using Telerik.Sitefinity.Pages.Model;

namespace Zalrivel.Sitefinity.Utils.Pages.Interfaces
{
    public interface IPageRepository
    {
        IQueryable<PageNode> FindByUrlName(string urlName);
        PageNode FindByUrl(string url);
        PageNode FindByOtherUrls(string url);
        PageNode FindById(Guid id);
    }
}
