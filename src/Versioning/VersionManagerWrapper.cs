/*
 * Puts the platform VersionManager behind IVersionManagerWrapper, so an item's change history can
 * be read through an injectable interface. The manager is injected once and checked for null, and
 * every call forwards to it; the class is marked obsolete.
 */
using System;
using System.Collections.Generic;
using Zalrivel.Sitefinity.Utils.Versioning.Interfaces;
using Telerik.Sitefinity.Versioning;
using Telerik.Sitefinity.Versioning.Model;

namespace Zalrivel.Sitefinity.Utils.Versioning
{
    [Obsolete("Use sitefinity manager instead")]
    public class VersionManagerWrapper : IVersionManagerWrapper
    {
        private readonly VersionManager _versionManager;

        public VersionManagerWrapper(VersionManager versionManager)
        {
            _versionManager = versionManager ?? throw new ArgumentNullException(nameof(versionManager));
        }

        public IList<Change> GetItemVersionHistory(Guid itemId)
        {
            return _versionManager.GetItemVersionHistory(itemId);
        }
    }
}
