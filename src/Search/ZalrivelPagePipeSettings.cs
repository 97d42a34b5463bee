/*
 * Holds the parent pages whose descendants get tagged in the page search index, kept in a static
 * property so that every provider instance reads and writes one shared value.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;
using Zalrivel.Sitefinity.Utils.Search.Interfaces;
using Ninject;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search
{
    public class ZalrivelPagePipeSettings
    {
        public IList<ZalrivelParentPage> ParentPages { get; set; }
    }

    public class ZalrivelPagePipeSettingsProvider : IZalrivelPagePipeSettingsProvider
    {
        /// <summary>
        /// Because this is static, assigning Settings through any instance replaces it for all
        /// instances; it stays null until first assigned.
        /// </summary>
        private static ZalrivelPagePipeSettings InternalSettings { get; set; }

        public ZalrivelPagePipeSettings Settings
        {
            get
            {
                return InternalSettings;
            }
            set
            {
                InternalSettings = value;
            }
        }
    }

    public class ZalrivelParentPage
    {
        public Guid ParentId { get; set; }
    }
}
