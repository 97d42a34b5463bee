/*
 * Returns an item's version history, looked up by item id, as a list of Change records.
 */
using System;
using System.Collections.Generic;
using Telerik.Sitefinity.Versioning.Model;

namespace Zalrivel.Sitefinity.Utils.Versioning.Interfaces
{
	[Obsolete("Use sitefinity manager instead")]
	public interface IVersionManagerWrapper
    {
        IList<Change> GetItemVersionHistory(Guid itemId);
    }
}
