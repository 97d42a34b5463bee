/*
 * Narrow Sitefinity page access: a PageNode by id, a PageDraft from live PageData, queryable nodes
 * and page data, and SaveChanges to commit.
 */
using System;
using System.Linq;
using Telerik.Sitefinity.Lifecycle;
using Telerik.Sitefinity.Pages.Model;

namespace Zalrivel.Sitefinity.Utils.Pages.Interfaces
{
    public interface IPageManagerWrapper
    {
        PageNode GetPageNode(Guid id);
        PageDraft GetTemp(PageData liveItem);
        IQueryable<PageNode> GetPageNodes();
        IQueryable<PageData> GetPageDataList();
        void SaveChanges();
    }
}
