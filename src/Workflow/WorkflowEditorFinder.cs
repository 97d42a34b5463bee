using Zalrivel.Sitefinity.Utils.Managers.Interfaces;
using Zalrivel.Sitefinity.Utils.Workflow.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Versioning;
using Telerik.Sitefinity.Versioning.Model;

namespace Zalrivel.Sitefinity.Utils.Workflow
{
    /// <summary>
    /// Finds the user whose version change brought a content item to its current state.
    /// </summary>
    public class WorkflowEditorFinder : IWorkflowEditorFinder
    {
        private readonly UserManager _userManager;
        private readonly VersionManager _versionManager;

        public WorkflowEditorFinder(ISitefinityManagerFactory sitefinityManagerFactory)
        {
            _userManager = sitefinityManagerFactory.GetManager<UserManager>();
            _versionManager = sitefinityManagerFactory.GetManager<VersionManager>();
        }

        /// <summary>
        /// Gets the user, stored in versioning model, who took an action, that brought the item to its current status.
        /// This is the creator of lastest not published version (if item is of one of the workflow statuses), otherwise the creator of a new not published version (after a publish).
        /// If the item is archived, the user, who archived item, is returned.
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public User GetWorkflowEditor(Guid itemId)
        {
            // Newest version first, so the loop walks backwards from the current state.
            var versionItemHistory = _versionManager.GetItemVersionHistory(itemId)
                .OrderByDescending(x => x.Version)
                .ToList();

            // An empty history gives false and the loop does not run, so null is returned.
            var lastVersionIsPublished = versionItemHistory.Count > 0 && versionItemHistory.First().IsPublishedVersion;
            var editedVersion = new List<Change>();
            var publishedVersionCounter = 0;

            foreach (var change in versionItemHistory)
            {
                // When the newest version is published, the walk stops at the second published
                // version reached, keeping the publish plus edits back to the previous publish.
                var isSecondPublishedVersion = lastVersionIsPublished && publishedVersionCounter == 1 && change.IsPublishedVersion;
                // When the newest version is unpublished, the walk stops at the last published
                // version, keeping only later edits.
                var isLastPublishedVersion = !lastVersionIsPublished && change.IsLastPublishedVersion;

                if (isSecondPublishedVersion || isLastPublishedVersion)
                {
                    break;
                }

                if (lastVersionIsPublished && change.IsPublishedVersion)
                {
                    publishedVersionCounter++;
                }

                editedVersion.Add(change);
            }
            if (!editedVersion.Any())
            {
                return null;
            }

            // The list is newest first, so Last is the oldest change in the kept span; for
            // versions 7, 6, 5 published with 4 earlier, the owner of 5 is returned.
            var lastEditedVersion = editedVersion.Last();
            var ownerId = lastEditedVersion.Owner;
            var owner = _userManager.GetUser(ownerId);
            return owner;
        }
    }
}
