/*
 * Reads generic content items by id or as a query, then persists pending changes through
 * SaveChanges.
 */
using System;
using System.Linq;
using Telerik.Sitefinity.GenericContent.Model;

namespace Zalrivel.Sitefinity.Utils.SitefinityContent.Interfaces
{
    [System.Obsolete("Use sitefinity manager instead.")]
    public interface IContentManagerWrapper
    {
        ContentItem GetContent(Guid id);

        IQueryable<ContentItem> GetContentItems();

        void SaveChanges();
    }
}
