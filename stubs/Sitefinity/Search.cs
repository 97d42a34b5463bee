// Stand-in for the host CMS (Telerik.Sitefinity): the search service contracts, queries, filters,
// facets, result documents and the search configuration. Written from the library's callers; not
// the real product.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using Telerik.Sitefinity.Search;
using Telerik.Sitefinity.Search.Facets;
using Telerik.Sitefinity.Services.Search.Data;

namespace Telerik.Sitefinity.Search
{
    public enum SearchType
    {
        Standard,
        Lucene
    }

    public class SearchScoring
    {
        public string ScoringSetting { get; set; }
        public string ScoringParameters { get; set; }
    }

    public class SearchOptions
    {
        public SearchOptions(SearchType searchType)
        {
            SearchType = searchType;
        }

        public SearchType SearchType { get; set; }
        public SearchScoring ScoringSettings { get; set; }
        public IEnumerable<FacetField> Facets { get; set; }
    }

    public interface IHasScoringSettings
    {
        Dictionary<string, string> GetScoringSettings(string indexName);
        void AddScoringProfilesToIndex(string indexName, Dictionary<string, string> scoringSettings);
    }

    namespace Impl.Model.AzureSearch
    {
        internal static class NamespaceHolder { }
    }
}

namespace Telerik.Sitefinity.Search.Facets
{
    public class CustomFacetRange
    {
        public string From { get; set; }
        public string To { get; set; }
    }

    public class FacetField
    {
        public string FieldName { get; set; }
        public string FieldType { get; set; }
        public string IntervalRange { get; set; }
        public IEnumerable<CustomFacetRange> CustomIntervals { get; set; }
    }

    public class FacetResponse
    {
        public string FacetKey { get; set; }
        public long Count { get; set; }
        public string From { get; set; }
        public string To { get; set; }
    }
}

namespace Telerik.Sitefinity.Services.Search.Data
{
    public interface IField
    {
        string Name { get; set; }
        object Value { get; set; }
    }

    public interface IDocument
    {
        IEnumerable<IField> Fields { get; }
        IField IdentityField { get; }
        object GetValue(string fieldName);
    }

    public interface IResultSet : IEnumerable<IDocument>
    {
        int HitCount { get; }
        IDictionary<string, IList<FacetResponse>> Facets { get; }
    }
}

namespace Telerik.Sitefinity.Services.Search.Publishing
{
    using Telerik.Sitefinity.Services.Search;

    public class Field : IField
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class FieldDefinition : IFieldDefinition
    {
        public string Name { get; set; }
        public Type Type { get; set; }
        public bool IsFacetable { get; set; }
    }
}

namespace Telerik.Sitefinity.Services.Search.Model
{
    public class Document : IDocument
    {
        private readonly string _identityFieldName;

        public Document(IEnumerable<IField> fields, string identityFieldName)
        {
            Fields = fields.ToList();
            _identityFieldName = identityFieldName;
        }

        public IEnumerable<IField> Fields { get; }

        public IField IdentityField => Fields.FirstOrDefault(x => x.Name == _identityFieldName);

        public object GetValue(string fieldName) => Fields.FirstOrDefault(x => x.Name == fieldName)?.Value;
    }
}

namespace Telerik.Sitefinity.Services.Search
{
    public enum QueryOperator
    {
        And,
        Or
    }

    public enum FilterOperator
    {
        Eq,
        Neq,
        Gt,
        Lt,
        GtEq,
        LtEq,
        HasAll,
        Contains
    }

    public interface ISearchTerm
    {
        string Field { get; }
        object Value { get; }
    }

    public class SearchTerm : ISearchTerm
    {
        public string Field { get; set; }
        public object Value { get; set; }
    }

    public interface ISearchGroup
    {
        QueryOperator Operator { get; }
        IEnumerable<ISearchTerm> Terms { get; }
        IEnumerable<ISearchGroup> Groups { get; }
    }

    public class SearchGroup : ISearchGroup
    {
        public QueryOperator Operator { get; set; }
        public IList<ISearchTerm> Terms { get; set; } = new List<ISearchTerm>();
        public IList<ISearchGroup> Groups { get; set; } = new List<ISearchGroup>();
        IEnumerable<ISearchTerm> ISearchGroup.Terms => Terms;
        IEnumerable<ISearchGroup> ISearchGroup.Groups => Groups;
    }

    public interface ISearchFilterClause
    {
        string Field { get; }
        object Value { get; }
        FilterOperator FilterOperator { get; }
    }

    public class SearchFilterClause : ISearchFilterClause
    {
        public SearchFilterClause(string field, object value, FilterOperator filterOperator)
        {
            Field = field;
            Value = value;
            FilterOperator = filterOperator;
        }

        public string Field { get; }
        public object Value { get; }
        public FilterOperator FilterOperator { get; }
    }

    public interface ISearchFilter
    {
        QueryOperator Operator { get; set; }
        IEnumerable<ISearchFilterClause> Clauses { get; }
        IEnumerable<ISearchFilter> Groups { get; }
    }

    public class SearchFilter : ISearchFilter
    {
        private readonly List<ISearchFilterClause> _clauses = new List<ISearchFilterClause>();
        private readonly List<ISearchFilter> _groups = new List<ISearchFilter>();

        public QueryOperator Operator { get; set; }
        public IEnumerable<ISearchFilterClause> Clauses => _clauses;
        public IEnumerable<ISearchFilter> Groups => _groups;

        public void AddClause(ISearchFilterClause clause) => _clauses.Add(clause);

        public void AddFilter(ISearchFilter filter) => _groups.Add(filter);
    }

    public interface ISearchQuery
    {
        string IndexName { get; set; }
        string Text { get; set; }
        ISearchGroup SearchGroup { get; set; }
        IEnumerable<string> SearchFields { get; set; }
        IEnumerable<string> HighlightedFields { get; set; }
        IEnumerable<string> OrderBy { get; set; }
        ISearchFilter Filter { get; set; }
        bool EnableExactMatch { get; set; }
        int Skip { get; set; }
        int Take { get; set; }
    }

    public class SearchQuery : ISearchQuery
    {
        public string IndexName { get; set; }
        public string Text { get; set; }
        public ISearchGroup SearchGroup { get; set; }
        public IEnumerable<string> SearchFields { get; set; } = new string[0];
        public IEnumerable<string> HighlightedFields { get; set; }
        public IEnumerable<string> OrderBy { get; set; }
        public ISearchFilter Filter { get; set; }
        public bool EnableExactMatch { get; set; }
        public int Skip { get; set; }
        public int Take { get; set; }
    }

    public interface IQueryBuilder
    {
        ISearchQuery BuildQuery(string searchText, IEnumerable<string> searchFields);
    }

    /// <summary>The host's query builder: one term group over the given fields.</summary>
    public class QueryBuilder : IQueryBuilder
    {
        public ISearchQuery BuildQuery(string searchText, IEnumerable<string> searchFields)
        {
            var group = new SearchGroup { Operator = QueryOperator.Or };
            foreach (var term in (searchText ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                group.Terms.Add(new SearchTerm { Value = term });
            }
            return new SearchQuery { Text = searchText, SearchGroup = group, SearchFields = searchFields.ToList() };
        }
    }

    public interface IFieldDefinition
    {
        string Name { get; set; }
        Type Type { get; set; }
        bool IsFacetable { get; set; }
    }

    public interface ISearchService
    {
        IResultSet Search(ISearchQuery query);
        void UpdateIndex(string indexName, IEnumerable<IDocument> documents);
        void RemoveDocuments(string indexName, IEnumerable<IDocument> documents);
        void RemoveDocument(string indexName, IField identityField);
        bool IndexExists(string indexName);
        void DeleteIndex(string indexName);
        void CreateIndex(string name, IEnumerable<IFieldDefinition> fieldDefinitions);
        void RenameIndex(string indexName, string newIndexName);
    }

    public interface ISearchServiceConnectivity
    {
        bool TestConnectivity();
    }
}

namespace Telerik.Sitefinity.Services.Search.Configuration
{
    public class SearchServiceSettings
    {
        public string Name { get; set; }
        public NameValueCollection Parameters { get; } = new NameValueCollection();
    }

    /// <summary>
    /// The search configuration. It starts from the site's appSettings: "search:IndexNamePrefix",
    /// "search:MaxFacetFieldsCount", and "search:SERVICE:PARAMETER" for each search service
    /// parameter (for example "search:AzureSearchService:azureSearchServiceName").
    /// </summary>
    public class SearchConfig
    {
        /// <summary>
        /// Sitefinity's SearchConfig is a configuration section read through Sitefinity's own
        /// configuration system. This stub instead fills its values from appSettings once, when it
        /// is constructed, and uses 10 when "search:MaxFacetFieldsCount" is missing or not a
        /// number.
        /// </summary>
        public SearchConfig()
        {
            var settings = ConfigurationManager.AppSettings;
            IndexNamePrefix = settings["search:IndexNamePrefix"];
            MaxFacetFieldsCount = int.TryParse(settings["search:MaxFacetFieldsCount"], out var max) ? max : 10;
            foreach (string key in settings.AllKeys)
            {
                var parts = key.Split(':');
                if (parts.Length != 3 || parts[0] != "search") continue;
                if (!SearchServices.TryGetValue(parts[1], out var service))
                {
                    SearchServices[parts[1]] = service = new SearchServiceSettings { Name = parts[1] };
                }
                service.Parameters[parts[2]] = settings[key];
            }
        }

        public string IndexNamePrefix { get; set; }
        public int MaxFacetFieldsCount { get; set; }
        public IDictionary<string, SearchServiceSettings> SearchServices { get; } = new Dictionary<string, SearchServiceSettings>();
    }
}
