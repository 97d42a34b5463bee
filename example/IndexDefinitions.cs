using System.Collections.Generic;
using Zalrivel.Sitefinity.Utils.Search.Interfaces;

namespace Zalrivel.Example
{
    /// <summary>The site's search index over its pages and news, with two extra fields.</summary>
    public class SiteSearchIndex : IIndexInstallerDefinition
    {
        public IList<string> AdditionalFields { get; } = new List<string> { "Summary", "Category" };
        public IList<string> ContentTypes { get; } = new List<string> { "Static HTML in pages", "News items" };
        public bool AllContentTypes => false;
        public string Name => "example-site-search";
        public bool DoNotInstall => false;
    }

    /// <summary>An index over every content type that the site keeps but does not install.</summary>
    public class ArchiveIndex : IIndexInstallerDefinition
    {
        public IList<string> AdditionalFields { get; } = new List<string>();
        public IList<string> ContentTypes { get; } = new List<string>();
        public bool AllContentTypes => true;
        public string Name => "example-archive";
        public bool DoNotInstall => true;
    }
}
