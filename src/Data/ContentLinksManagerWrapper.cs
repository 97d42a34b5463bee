/*
 * Exposes a ContentLinksManager behind an interface. Callers either get its link query unchanged
 * or a list of the parent ids that point at one child item through one field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;
using Telerik.Sitefinity.Data.ContentLinks;
using Telerik.Sitefinity.Model.ContentLinks;
namespace Zalrivel.Sitefinity.Utils.Data
{
	/// <summary>
	/// Wraps the <see cref="ContentLinksManager"/> e.g. to allow usage in mock scenarios.
	/// </summary>
	[Obsolete("Use the Sitefinity ContentLinksManager instead")]
	public class ContentLinksManagerWrapper : IContentLinksManagerWrapper
	{
		private readonly ContentLinksManager _manager;

		public ContentLinksManagerWrapper(ContentLinksManager manager)
		{
			_manager = manager;
		}

		public IList<Guid> FindRecordMasterIdsWithRelatedItemMasterId(Type recordType, string field, Guid relatedFieldItemMasterId)
		{
			// Links store the parent type as a full type name, so the record type is compared by
			// FullName. All three conditions must match together, and nothing is de-duplicated. No
			// match gives an empty list.
			string strParentType = recordType.FullName;
			var contentLinks = (from x in _manager.GetContentLinks()
													where x.ParentItemType == strParentType && x.ComponentPropertyName == field && x.ChildItemId == relatedFieldItemMasterId
													select x).ToList();

			return contentLinks.Select(x => x.ParentItemId).ToList();
		}

		public IQueryable<ContentLink> GetContentLinks()
		{
			return _manager.GetContentLinks();
		}
	}
}
