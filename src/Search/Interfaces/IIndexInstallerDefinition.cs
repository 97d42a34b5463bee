/*
 * Read-only description of one search index: its name, the content types it covers or an all-types
 * flag, additional field names, and a DoNotInstall flag.
 */
using System.Collections.Generic;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields;
using Telerik.Sitefinity.Publishing.Configuration;

namespace Zalrivel.Sitefinity.Utils.Search.Interfaces
{
    public interface IIndexInstallerDefinition
    {
        IList<string> AdditionalFields {  get; }
        IList<string> ContentTypes { get; }
        bool AllContentTypes { get; }
        string Name { get;}
        bool DoNotInstall { get; }
    }
}
