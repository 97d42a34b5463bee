/*
 * Wraps an injected, required NewsManager behind INewsManagerWrapper, exposing only the lifecycle
 * lookup of a news item's temp copy.
 */
using System;
using System.Globalization;
using Zalrivel.Sitefinity.Utils.News.Interfaces;
using Telerik.Sitefinity.Lifecycle;
using Telerik.Sitefinity.Modules.News;

namespace Zalrivel.Sitefinity.Utils.News
{
    public class NewsManagerWrapper: INewsManagerWrapper
    {
        private readonly NewsManager _newsManager;

        public NewsManagerWrapper(NewsManager newsManager)
        {
            if (newsManager == null)
            {
                throw new ArgumentNullException("newsManager");
            }
            _newsManager = newsManager;
        }

        public ILifecycleDataItem GetTemp(ILifecycleDataItem item)
        {
            // The null is cast to CultureInfo so that the culture-taking GetTemp overload is
            // chosen, with no explicit culture given.
            return _newsManager.Lifecycle.GetTemp(item, (CultureInfo)null);
        }
    }
}
