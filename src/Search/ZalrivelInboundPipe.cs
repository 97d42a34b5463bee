/*
 * Inbound publishing pipes for pages, dynamic content and static content that add configured extra
 * fields to each search document before the platform's own properties are set. Each pipe resolves
 * its helpers from the Ninject kernel in its parameterless constructor. For every item, it reads
 * the additional field list from its own publishing point settings and hands each field name to
 * the special-field loader. The page pipe also records the page's parent id, the configured parent
 * pages it sits under, and its description, SEO title and keywords.
 */
using System.Collections.Generic;
using Zalrivel.Sitefinity.Utils.Pages.Interfaces;
using Zalrivel.Sitefinity.Utils.Search.Interfaces;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;
using Ninject;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.DynamicModules.PublishingSystem;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Pages.Model;
using Telerik.Sitefinity.Publishing;
using Telerik.Sitefinity.Publishing.Pipes;

namespace Zalrivel.Sitefinity.Utils.Search
{
    public class ZalrivelPageInboundPipe : PageInboundPipe
    {
        private readonly IZalrivelPagePipeSettingsProvider _settingsProvider;
        private readonly IParentDetector _parentDetector;
        private readonly IIndexAdditionalFieldsReader _fieldsReader;
        private readonly IIndexSpecialFieldLoader _specialFieldLoader;

        public ZalrivelPageInboundPipe() : base()
        {
            var ninjectKernel = ObjectFactory.Resolve<IKernel>();
            this._settingsProvider = ninjectKernel.Get<IZalrivelPagePipeSettingsProvider>();
            this._parentDetector = ninjectKernel.Get<IParentDetector>();
            this._fieldsReader = ninjectKernel.Get<IIndexAdditionalFieldsReader>();
            this._specialFieldLoader = ninjectKernel.Get<IIndexSpecialFieldLoader>();
        }

        protected override void SetWrapperObjectProperties(WrapperObject wrapperObject, PageNode node)
        {
            // The list is read from this pipe's publishing point for each page; an empty list maps
            // nothing.
            var additionalFields = this._fieldsReader.ReadFromPipe(this);
            foreach (var additionalField in additionalFields)
            {
                this._specialFieldLoader.MapField(additionalField.FieldName, wrapperObject, node);
            }

            // Add the parent id
            wrapperObject.SetProperty("ParentId", node.ParentId.ToString());
            this.ApplyParentIndexInfo(wrapperObject, node);

            // Additional fields and parent data are set before the base call, while description,
            // SEO title, keywords and Title are set after it, so they replace any value the base
            // wrote under those names.
            base.SetWrapperObjectProperties(wrapperObject, node);

            var pageData = node.GetPageData();
            if (pageData != null)
            {
                wrapperObject.SetProperty("Description", pageData.Description);

                var title = (pageData.HtmlTitle ?? new Lstring()).ToString();
                wrapperObject.SetOrAddProperty("TitleforSearchEngines", title);
                wrapperObject.SetOrAddProperty("Keywords", pageData.Keywords);
            }

            // Override the title with the page title
            wrapperObject.SetProperty("Title", node.Title);
        }

        /// <summary>
        /// Writes ParentPages_SArr, the ids of the configured parent pages for which the parent
        /// detector reports this node as a child. With parents A and B configured and the node
        /// under A only, the array holds just A's id. Without settings or a parent list it writes
        /// an empty array, so the field is present on every page document.
        /// </summary>
        private void ApplyParentIndexInfo(WrapperObject wrapperObject, PageNode node)
        {
            // Settings come from the static provider and stay null until something assigns them.
            if (this._settingsProvider.Settings == null || this._settingsProvider.Settings.ParentPages == null)
            {
                wrapperObject.SetOrAddProperty("ParentPages_SArr", new string[0]);
                return;
            }
            var toReturn = new List<string>();
            foreach (var parentPage in this._settingsProvider.Settings.ParentPages)
            {
                if (this._parentDetector.IsChild(node, parentPage.ParentId))
                {
                    toReturn.Add(parentPage.ParentId.ToString());
                }
            }

            wrapperObject.SetOrAddProperty("ParentPages_SArr", toReturn.ToArray());
        }
    }

    public class ZalrivelDynamicContentInboundPipe : DynamicContentInboundPipe
    {
        private readonly IIndexAdditionalFieldsReader _fieldsReader;
        private readonly IIndexSpecialFieldLoader _specialFieldLoader;

        public ZalrivelDynamicContentInboundPipe() : base()
        {
            var ninjectKernel = ObjectFactory.Resolve<IKernel>();
            this._fieldsReader = ninjectKernel.Get<IIndexAdditionalFieldsReader>();
            this._specialFieldLoader = ninjectKernel.Get<IIndexSpecialFieldLoader>();
        }

        /// <summary>
        /// Additional fields are mapped before the base properties are set, as in the page pipe.
        /// </summary>
        protected override void SetProperties(WrapperObject wrapperObject, DynamicContent contentItem)
        {
            var additionalFields = this._fieldsReader.ReadFromPipe(this);
            foreach (var additionalField in additionalFields)
            {
                this._specialFieldLoader.MapField(additionalField.FieldName, wrapperObject, contentItem);
            }

            base.SetProperties(wrapperObject, contentItem);
        }

    }

    /// <summary>
    /// Adds the configured additional fields to indexed content items, then the base properties.
    /// </summary>
    public class ZalrivelContentInboundPipe : ContentInboundPipe
    {
        private readonly IIndexAdditionalFieldsReader _fieldsReader;
        private readonly IIndexSpecialFieldLoader _specialFieldLoader;

        public ZalrivelContentInboundPipe() : base()
        {
            var ninjectKernel = ObjectFactory.Resolve<IKernel>();
            this._fieldsReader = ninjectKernel.Get<IIndexAdditionalFieldsReader>();
            this._specialFieldLoader = ninjectKernel.Get<IIndexSpecialFieldLoader>();
        }

        public override void PushData(IList<PublishingSystemEventInfo> items)
        {
            base.PushData(items);

        }

        protected override void SetProperties(WrapperObject wrapperObject, IContent contentItem)
        {
            var additionalFields = this._fieldsReader.ReadFromPipe(this);
            foreach (var additionalField in additionalFields)
            {
                this._specialFieldLoader.MapField(additionalField.FieldName, wrapperObject, contentItem);
            }

            base.SetProperties(wrapperObject, contentItem);
        }
    }
}
