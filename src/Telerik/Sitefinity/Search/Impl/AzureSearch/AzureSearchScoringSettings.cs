/*
 * Holds an Azure scoring profile name and its Field-Value parameter strings.
 */
using System.Collections.Generic;

namespace Telerik.Sitefinity.Search.Impl.AzureSearch
{
    internal class AzureSearchScoringSettings
    {
        public string ScoringProfileName { get; set; }
        public IList<string> ScoringProfileParameter { get; set; }
    }
}
