/*
 * Obsolete contract, so each use raises a compiler warning, offering a queryable of ContentLink
 * records and a lookup that returns Guids for a record type, field and Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Sitefinity.Model.ContentLinks;

namespace Zalrivel.Sitefinity.Utils.Data.Interfaces
{
	[Obsolete("Use the Sitefinity ContentLinksManager instead")]
	public interface IContentLinksManagerWrapper
	{
		IList<Guid> FindRecordMasterIdsWithRelatedItemMasterId(Type recordType, string field, Guid relatedFieldItemMasterId);
		IQueryable<ContentLink> GetContentLinks();
	}
}
