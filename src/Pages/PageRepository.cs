/*
 * Finds page nodes by full URL, by last URL segment, by additional URLs or by id, querying through
 * the page manager wrapper. FindByUrl normalises the URL, narrows the candidates by url name in
 * the query, and then compares full URLs in memory.
 */
using System;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Pages.Interfaces;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.Pages.Model;

namespace Zalrivel.Sitefinity.Utils.Pages
{
    public partial class PageRepository: IPageRepository
    {
        private readonly IPageManagerWrapper _pages;
        private readonly IPageUrlHelper _pageUrlHelper; 

        public PageRepository(IPageManagerWrapper pages, IPageUrlHelper pageUrlHelper)
        {
            if (pages == null)
            {
                throw new ArgumentNullException("pages");
            }
            if (pageUrlHelper == null)
            {
                throw new ArgumentNullException("pageUrlHelper");
            }
            _pages = pages;
            _pageUrlHelper = pageUrlHelper;
        }

        public PageNode FindByUrl(string url)
        {
            // this converts something like '~/About/' to '/about'.
            url = url.TrimEnd('/')
                .TrimStart('~').ToLower();

            // this will already have ~, if any, trimmed off
            var urlName = _pageUrlHelper.GetUrlNameFromFullUrl(url);

            // ToList brings the candidates into memory, where GetFullUrl runs for each node. For
            // example, '~/About/Team/' becomes '/about/team' with url name 'team', and a node
            // matches when its full URL normalises to the same string.
            return FindByUrlName(urlName).ToList()
                .FirstOrDefault(x =>
                    x.GetFullUrl().TrimStart('~').TrimEnd('/').ToLower()
                    == url);
        }

        public IQueryable<PageNode> FindByUrlName(string urlName)
        {
            // The url name is compared ignoring case; a null urlName matches only nodes whose
            // UrlName is null.
            return _pages.GetPageNodes().Where(x => string.Equals(x.UrlName, urlName, StringComparison.OrdinalIgnoreCase));
        }

        public PageNode FindByOtherUrls(string url)
        {
            // Both the given URL and its tilde-prefixed form are compared against each node's
            // additional URLs; the first matching node, or null, is returned.
            string urlTilde = "~" + url;
            return _pages.
                GetPageNodes().
                FirstOrDefault(n => n.Urls.Any(u => u.Url == url) || n.Urls.Any(u => u.Url == urlTilde));
        }

        public PageNode FindById(Guid id)
        {
            return _pages.GetPageNode(id);
        }
    }
}
