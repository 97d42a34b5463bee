/*
 * Prepends the search configuration's index name prefix to an index name, or returns the name
 * unchanged when no prefix is configured.
 */
using Telerik.Sitefinity.Configuration;
using Telerik.Sitefinity.Services.Search.Configuration;

static class IndexNameBuilder
{
    internal static string GetPrefixedIndexName(string indexName)
    {
        string indexNamePrefix = Config.Get<SearchConfig>().IndexNamePrefix;
        if (!string.IsNullOrEmpty(indexNamePrefix)) return indexNamePrefix + indexName;

        return indexName;
    }
}
