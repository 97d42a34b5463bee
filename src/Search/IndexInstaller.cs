/*
 * Creates or updates search indexes from code definitions through the publishing admin service.
 * For each definition not marked to skip, it finds a search publishing point by title, then loads
 * that point or a new one from the template. It applies the definition's content type and
 * additional field choices, and saves only when the point is new or either setting changed. Before
 * each save, a search index with the same name is deleted if one exists.
 */
using System;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Search.Interfaces;
using Telerik.Sitefinity.Publishing.Web.Services;
using Telerik.Sitefinity.Publishing.Web.Services.Data;
using Telerik.Sitefinity.Services.Search;

namespace Zalrivel.Sitefinity.Utils.Search
{
    public class IndexInstaller : IIndexInstaller
    {
        private const string ProviderName = "SearchPublishingProvider";
        private const string PointId = "0";
        private const string ItemTemplateName = "SearchItemTemplate";

        private readonly IPublishingAdminService _pas;
        private readonly ISearchService _searchService;

        public IndexInstaller(IPublishingAdminService pas, ISearchService searchService)
        {
            this._pas = pas ?? throw new ArgumentNullException("pas");
            this._searchService = searchService ?? throw new ArgumentNullException("searchService");
        }

        public void Install(System.Collections.Generic.IList<Interfaces.IIndexInstallerDefinition> definitions)
        {
            if (definitions == null)
            {
                throw new ArgumentNullException("definitions");
            }

            foreach (var definition in definitions)
            {
                // Skip if the user requests
                if (definition.DoNotInstall)
                {
                    continue;
                }

                // See if there's already a search index with this name
                var existingGuid = this._pas.GetPublishingPoints(ProviderName, "", 0, 9999, "").Items.Where(x => x.Title == definition.Name).Select(x => x.Id).FirstOrDefault();

                // existingGuid is Guid.Empty when none of the first 9999 points has this title;
                // that empty value selects the insert path below and forces the save.
                DataItemContext<PublishingPointDetailViewModel> item = null;
                // Is there an existing search index with the same name?  If not, create one.
                if (existingGuid != default(Guid))
                {
                    // Already exists, need to update the item
                    item = this._pas.GetPublishingPoint(ProviderName, existingGuid.ToString(), false, ItemTemplateName);
                }
                else
                {
                    // Insert a new index
                    item = this._pas.GetPublishingPoint(ProviderName, PointId, true, ItemTemplateName);

                    // Set basic props
                    item.Item.Title = definition.Name;
                    // New points are created active, with the definition's name as title; an
                    // existing point keeps its own title and active state.
                    item.Item.IsActive = true;
                }

                // Bind the content types to the index
                var contentTypesModified = this.SetContentTypes(item, definition);
                // Both setters run before the test, so each applies its changes even when the
                // other has already reported one.
                var additionalFieldsModified = this.SetAdditionalFields(item, definition);

                // An existing point whose content types and additional fields already match is not
                // saved, so rerunning Install on unchanged definitions deletes and saves nothing.
                if (existingGuid == default(Guid) || contentTypesModified || additionalFieldsModified)
                {
                    // Get the undocumented poison pill for the admin service, which is to remove the cache
                    if (this._searchService.IndexExists(definition.Name))
                    {
                        this._searchService.DeleteIndex(definition.Name);
                    }

                    // Save and activate the PipeSettings
                    this._pas.SavePublishingPoint(item, ProviderName, existingGuid.ToString(), false);
                }
            }
        }

        /// <summary>
        /// Joins the trimmed field names with commas, stores the result on the point and returns
        /// whether it differs from the stored string. For example, " Title ", null and "Tags" give
        /// "Title,,Tags", and a null list gives an empty string.
        /// </summary>
        private bool SetAdditionalFields(DataItemContext<PublishingPointDetailViewModel> ppDetailVm, IIndexInstallerDefinition definition)
        {
            var trimmed = (definition.AdditionalFields ?? new System.Collections.Generic.List<string>()).Select(x => (x ?? "").Trim()).ToList();

            var compare = string.Join(",", trimmed).Trim();

            var toReturn = compare != ppDetailVm.Item.AdditionalFields;

            ppDetailVm.Item.AdditionalFields = compare;
            return toReturn;
        }

        /// <summary>
        /// Turns each inbound content setting on or off to match the definition and reports whether
        /// any flag changed. When AllContentTypes is false and no types are listed, every setting
        /// is turned off. Otherwise a setting is on if all types are wanted, if its content name is
        /// listed, or if "Static HTML in pages" is listed and the setting belongs to PagePipe.
        /// </summary>
        private bool SetContentTypes(DataItemContext<PublishingPointDetailViewModel> ppDetailVm, IIndexInstallerDefinition definition)
        {
            bool updated = false;
            var contentTypes = definition.ContentTypes ?? new System.Collections.Generic.List<string>();
            if (!definition.AllContentTypes && contentTypes.Count == 0)
            {
                updated = ppDetailVm.Item.InboundSettings.Any(x => x.IsActive);
                if (updated)
                {
                    // All indexes for the types
                    ppDetailVm.Item.InboundSettings.ForEach(x =>
                    {
                        x.IsActive = false;
                    });
                }
                return updated;
            }

            foreach (var contentType in ppDetailVm.Item.InboundSettings)
            {
                // For example, with ContentTypes holding one content name plus "Static HTML in
                // pages", the setting with that name and every PagePipe setting end up active and
                // all others inactive.
                var isChecked = definition.AllContentTypes || contentTypes.Contains(contentType.ContentName) || (contentTypes.Contains("Static HTML in pages") && contentType.PipeName == "PagePipe");

                if (isChecked && !contentType.IsActive)
                {
                    // Turn on
                    updated = true;
                    contentType.IsActive = true;
                }
                else if (!isChecked && contentType.IsActive)
                {
                    // Turn off
                    updated = true;
                    contentType.IsActive = false;
                }
            }

            return updated;
        }
    }
}
