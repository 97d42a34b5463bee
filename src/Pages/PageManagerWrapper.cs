/*
 * Passes page queries, temp-draft lookup for a live page, and saving straight through to one
 * injected PageManager behind IPageManagerWrapper.
 */
using System;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Pages.Interfaces;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.Pages.Model;

namespace Zalrivel.Sitefinity.Utils.Pages
{
	public class PageManagerWrapper: IPageManagerWrapper
	{
		private readonly PageManager _pageManager;

		public PageManagerWrapper(PageManager pageManager)
		{
			if (pageManager == null)
			{
				throw new ArgumentNullException("pageManager");
			}
			_pageManager = pageManager;
		}

		/// <summary>
		/// The queryable is deferred, so filters that callers add run only when it is enumerated.
		/// </summary>
		public IQueryable<PageData> GetPageDataList()
		{
			return _pageManager.GetPageDataList();
		}

		public PageNode GetPageNode(Guid id)
		{
			return _pageManager.GetPageNode(id);
		}

		public IQueryable<PageNode> GetPageNodes()
		{
			return _pageManager.GetPageNodes();
		}

		/// <summary>
		/// Goes through the pages lifecycle to get the temp draft of the given live page data.
		/// </summary>
		public PageDraft GetTemp(PageData liveItem)
		{
			return _pageManager.PagesLifecycle.GetTemp(liveItem);
		}

		public void SaveChanges()
		{
			_pageManager.SaveChanges();
		}
	}
}
