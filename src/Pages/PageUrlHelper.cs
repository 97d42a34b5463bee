/*
 * Converts between page nodes and URLs: gives a node's full URL made absolute by the injected path
 * helper, and takes the last path segment of a URL as its url name.
 */
using System;
using Zalrivel.Sitefinity.Utils.Pages.Interfaces;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.Pages.Model;

namespace Zalrivel.Sitefinity.Utils.Pages
{
	public class PageUrlHelper: IPageUrlHelper
	{
		private readonly IPathHelper _pathHelper;

		public PageUrlHelper(IPathHelper pathHelper)
		{
			if (pathHelper == null)
			{
				throw new ArgumentNullException("pathHelper");
			}
			_pathHelper = pathHelper;
		}

		public string GetUrlFromPageNode(PageNode node)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node");
			}

			var url = node.GetFullUrl();
			return _pathHelper.ToAbsolute(url);
		}

		public string GetUrlNameFromFullUrl(string fullUrl)
		{
			if (string.IsNullOrWhiteSpace(fullUrl))
			{
				return null;
			}

			// Returns the text after the last slash, so '/about/team' gives 'team', but
			// '/about/team/' gives an empty string; blank input gives null.
			var split = fullUrl.Split('/');
			return split[split.Length - 1];
		}
	}
}
