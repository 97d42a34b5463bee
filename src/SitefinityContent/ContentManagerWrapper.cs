/*
 * Wraps the Sitefinity ContentManager given to the constructor, so callers can fetch generic
 * content items by id or as a query and save changes through one interface.
 */
using System;
using System.Linq;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Modules.GenericContent;
using Zalrivel.Sitefinity.Utils.SitefinityContent.Interfaces;

namespace Zalrivel.Sitefinity.Utils.SitefinityContent
{
    [Obsolete("Use sitefinity manager instead.")]
    public class ContentManagerWrapper : IContentManagerWrapper
    {
        private readonly ContentManager _contentManager;

        public ContentManagerWrapper(ContentManager contentManager)
        {
            _contentManager = contentManager ?? throw new ArgumentNullException("contentManager");
        }

        public ContentItem GetContent(Guid id)
        {
            return _contentManager.GetContent(id);
        }

        public IQueryable<ContentItem> GetContentItems()
        {
            // Returns a deferred query over all content items. Any filters the caller adds run
            // only when the query is enumerated.
            return _contentManager.GetItems<ContentItem>();
        }

        /// <summary>
        /// Wraps the ContentManager's SaveChanges method.
        /// </summary>
        public void SaveChanges()
        {
            _contentManager.SaveChanges();
        }
    }
}
