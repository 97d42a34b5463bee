/*
 * Turns a search data item into a URL string. A PageNode is resolved through the injected
 * IPageUrlHelper, an item exposing IHasUrlName yields its UrlName, and null or any other item
 * yields an empty string. The helper is required at construction, so GetUrl never checks it.
 */
using System;
using Zalrivel.Sitefinity.Utils.Pages.Interfaces;
using Zalrivel.Sitefinity.Utils.Search.Interfaces;
using Telerik.Sitefinity.Pages.Model;

namespace Zalrivel.Sitefinity.Utils.Search
{
    public class SearchUrlBuilder : ISearchUrlBuilder
    {
        #region Members

        private readonly IPageUrlHelper _pageUrlHelper;

        #endregion

        #region Constructor

        public SearchUrlBuilder(IPageUrlHelper pageUrlHelper)
        {
            // A null helper fails here, so GetUrl can rely on it being set.
            _pageUrlHelper = pageUrlHelper ?? throw new ArgumentNullException("pageUrlHelper");
        }

        #endregion

        #region ISearchUrlBuilder Implementation

        public string GetUrl(object dataItem)
        {
            if (dataItem == null)
            {
                return "";
            }

            // Page Node
            if (dataItem is PageNode)
            {
                return _pageUrlHelper.GetUrlFromPageNode((PageNode)dataItem);
            }

            // Has Url Name
            var hasUrlName = dataItem as Telerik.Sitefinity.GenericContent.Model.IHasUrlName;
            // Items that are neither page nodes nor IHasUrlName get an empty string rather than
            // null.
            if (hasUrlName == null)
            {
                return "";
            }

            // The UrlName is returned as stored, with no page path or prefix added.
            return hasUrlName.UrlName;
        }

        #endregion
    }
}
