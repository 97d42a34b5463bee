/*
 * Adapts Sitefinity's search service contract to Azure Search through the Azure.Search.Documents
 * SDK, covering queries, document upload and deletion, index creation, deletion and aliasing, and
 * export and import of scoring profiles. One SearchIndexClient, built in the constructor, serves
 * the index-management calls, while each search, update or delete builds a new SearchClient for
 * the named index. Both clients read the service name, admin key and DNS suffix from the
 * AzureSearchService entry of SearchConfig. A search turns the query's filter tree into an OData
 * filter, its term groups into a simple or full Lucene expression, and its facets, highlights,
 * ordering and scoring profile into options, then wraps the response in an AzureSearchResultSet.
 * Scoring profiles are carried as JSON with type metadata, so the output of GetScoringSettings can
 * be passed back to AddScoringProfilesToIndex.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Azure;
using Azure.Search.Documents;
using Azure.Search.Documents.Indexes;
using System.Text.RegularExpressions;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.Configuration;
using Telerik.Sitefinity.Search;
using Telerik.Sitefinity.Search.Facets;
using Telerik.Sitefinity.Search.Impl.AzureSearch;
using Telerik.Sitefinity.Search.Impl.Model.AzureSearch;
using Telerik.Sitefinity.Services.Search;
using Telerik.Sitefinity.Services.Search.Configuration;
using Telerik.Sitefinity.Services.Search.Data;
using Telerik.Sitefinity.Utilities;
using Telerik.Sitefinity.Utilities.SortingComparers;
using System.Globalization;
using Zalrivel.Sitefinity.Utils.Locations;
using Azure.Search.Documents.Indexes.Models;
using Azure.Search.Documents.Models;
using Newtonsoft.Json;
using Telerik.Sitefinity.Utilities.Cache;
using SearchOptions = Telerik.Sitefinity.Search.SearchOptions;
using AzureSearchOptions = Azure.Search.Documents.SearchOptions;

namespace Zalrivel.Sitefinity.Utils.Search
{
    /// <summary>
    /// Besides searching and indexing, it reports whether the service can be reached and exposes
    /// scoring settings per index through IHasScoringSettings.
    /// </summary>
    public class AzureSearchService : ISearchService, ISearchServiceConnectivity, IHasScoringSettings
    {
        /// <summary>
        /// Key under which the admin key is read from the search service's configuration
        /// parameters.
        /// </summary>
        public const string AzureServiceAdminKey = "azureServiceAdminKey";

        /// <summary>
        /// Key of the service name parameter, which becomes the host label of the endpoint URL.
        /// </summary>
        public const string AzureSearchServiceName = "azureSearchServiceName";

        /// <summary>
        /// Key of an optional boolean parameter that turns off the joining of multi-word terms with
        /// "+" in standard searches; see ShouldCombineSearchTermsWithOR.
        /// </summary>
        public const string CombineSearchTermsWithOr = "combineSearchTermsWithOr";

        /// <summary>
        /// Key of an optional parameter that replaces DefaultDNSSuffix when building the endpoint
        /// host.
        /// </summary>
        public const string SearchDnsSuffix = "searchDnsSuffix";

        /// <summary>
        /// Name of the SearchConfig.SearchServices entry that every configuration lookup in this
        /// class reads from.
        /// </summary>
        public const string ServiceName = "AzureSearchService";

        private const string DefaultDNSSuffix = "search.windows.net";

        private readonly AzureScoringProfileParser azureScoringProfileParser;

        /// <summary>
        /// Created once per instance and used for index, alias and scoring-profile operations;
        /// searches and document batches use their own SearchClient instead.
        /// </summary>
        private readonly SearchIndexClient searchIndexClient;

        /// <summary>
        /// Maximum number of documents sent in one IndexDocuments call by UpdateIndexInternal.
        /// </summary>
        private const int AzureDocumentChunkLimit = 500;

        /// <summary>
        /// Characters that RemoveSpecialSymbols prefixes with a backslash before a term is wrapped
        /// in a Lucene regular expression.
        /// </summary>
        private readonly char[] charsToEscapeLuceneQuerySyntax = new char[] { '+', '-', '&', '|', '!', '(', ')', '{', '}', '[', ']', '^', '"', '~', '*', '?', ':', '/', '\\' };

        /// <summary>
        /// Smaller escape set applied to standard (simple syntax) terms by ConcatSearchTerms.
        /// </summary>
        private readonly char[] charsToEscapeSimpleQuerySyntax = new char[] { '+', '|', '"', '(', ')', '\\' };

        /// <summary>
        /// Takes the service name and key from configuration.
        /// </summary>
        public AzureSearchService()
        {
            azureScoringProfileParser = new AzureScoringProfileParser();
            searchIndexClient = GetSearchIndexClient();
        }

     
        /// <summary>
        /// Service name and key given here override the configured ones only when they are not
        /// blank, and only for the index client; GetSearchClient still reads both from
        /// configuration.
        /// </summary>
        internal AzureSearchService(string serviceName, string serviceKey)
        {
            azureScoringProfileParser = new AzureScoringProfileParser();
            searchIndexClient = GetSearchIndexClient(serviceName, serviceKey);
        }

       
        /// <summary>
        /// Delegates with a standard (simple syntax) search type.
        /// </summary>
        public virtual IResultSet Search(ISearchQuery query)
        {
            return Search(query, new SearchOptions(SearchType.Standard));
        }

        /// <summary>
        /// Builds the options before the query text, and replaces query.Text on the caller's query
        /// object when its search group holds any terms or subgroups. If the group yields nothing,
        /// the text becomes an empty string. When an error is swallowed, the result wraps an empty
        /// SearchResults with zero count, so callers always receive a result set.
        /// </summary>
        public virtual IResultSet Search(ISearchQuery query, SearchOptions searchOptions)
        {
            Response<SearchResults<SearchDocument>> searchResults = null;
            try
            {
                SearchClient searchClient = null;

                // A client is created only when an index name is given.
                if (query != null && !string.IsNullOrEmpty(query.IndexName))
                {
                    searchClient = GetSearchClient(query.IndexName); 
                }

                // Options are built from the query's filter, paging, fields and searchOptions, and
                // do not depend on the text rebuilt below.
                AzureSearchOptions searchParameters = BuildSearchParameters(query, searchOptions);

                if (query.SearchGroup != null)
                {
                    if (query.SearchGroup.Terms.Count() > 0 || query.SearchGroup.Groups.Count() > 0)
                    {
                        // For example, an And group with terms "red" and "car" gives "(red* +
                        // car*)" in a standard non-exact search.
                        query.Text = BuildSearchExpression(query.SearchGroup, query.SearchFields, query.EnableExactMatch, searchOptions);
                    }
                }

                searchResults = searchClient.Search<SearchDocument>(query.Text, searchParameters);
            }
            catch (RequestFailedException ex)
            {
                if (ex.ErrorCode == "InvalidRequestParameter" || ex.ErrorCode == "MissingRequiredParameter")
                {
                    // Braces are stripped from the message so that the text survives a
                    // format-string style logger.
                    Log.Error("Azure search failed with the following message :" + ex.Message.Replace("{", string.Empty).Replace("}", string.Empty));

                    // A scoring profile that the index does not know, or that lacks parameters, is
                    // retried without scoring. The retry clears ScoringSettings on the caller's
                    // options object, so the recursive call cannot loop: its second failure skips
                    // this branch.
                    if (ex.Message.Contains("UnknownScoringProfile") || ex.Message.Contains("MissingScoringParameter"))
                    {
                        if (searchOptions.ScoringSettings != null)
                        {
                            searchOptions.ScoringSettings = null;
                            return Search(query, searchOptions);
                        }
                    }
                }

                // When the policy says the exception should not be rethrown, execution falls
                // through to the return below, which then gives an empty result set.
                if (Telerik.Sitefinity.Abstractions.Exceptions.HandleException(ex, ExceptionPolicyName.IgnoreExceptions))
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                if (Telerik.Sitefinity.Abstractions.Exceptions.HandleException(ex, ExceptionPolicyName.IgnoreExceptions))
                {
                    throw;
                }
            }
            // Facets requested in the options are handed to the result set even when the response
            // is the empty fallback.
            return new AzureSearchResultSet(searchResults?.Value ?? SearchModelFactory.SearchResults(new SearchResult<SearchDocument>[0], 0, null, null, null), searchOptions.Facets);
        }

        /// <summary>
        /// Composes the SDK options in a fixed order: paging and scoring first, then search fields,
        /// highlights, ordering and facets. Lucene search switches the query type to Full so the
        /// regular-expression terms from ApplySearchOptions are parsed as such.
        /// </summary>
        private AzureSearchOptions BuildSearchParameters(ISearchQuery query, SearchOptions searchOptions)
        {
            string filter = query.Filter == null ? null : BuildQueryFilter(query.Filter);
            // Negative or zero Take values are passed on as 0.
            int take = query.Take > 0 ? query.Take : 0;

            AzureSearchOptions searchParameters = GetSearchParameters(filter, query, take, searchOptions);
            AppendSearchFieldNames(query, searchParameters);
            AppendHighlightFields(query, searchParameters);
            AppendOrderBy(query, searchParameters);
            AppendFacets(searchOptions, searchParameters);

            if (searchOptions.SearchType == SearchType.Lucene)
            {
                searchParameters.QueryType = SearchQueryType.Full;
            }

            return searchParameters;
        }

        /// <summary>
        /// Reads the scoring profile name and parameter strings through AzureScoringProfileParser
        /// from the options' ScoringSettings. A null parser result leaves ScoringProfile null and
        /// adds no parameters. IncludeTotalCount is always requested so that the total count is
        /// returned alongside each page.
        /// </summary>
        private AzureSearchOptions GetSearchParameters(string filter, ISearchQuery query, int take, SearchOptions searchOptions)
        {
            AzureSearchScoringSettings profileParameters = this.azureScoringProfileParser.GetScoringProfileParameters(searchOptions.ScoringSettings);
            List<string> scoringProfileParams = new List<string>();

            if (profileParameters != null && profileParameters.ScoringProfileParameter != null && profileParameters.ScoringProfileParameter.Any())
            {
                scoringProfileParams.AddRange(profileParameters.ScoringProfileParameter);
            }

            var searchParameters = new AzureSearchOptions
            {
                IncludeTotalCount = true,
                Filter = filter,
                Skip = query.Skip,
                Size = take,
                ScoringProfile = profileParameters?.ScoringProfileName
            };

            if (scoringProfileParams != null && scoringProfileParams.Count > 0)
            {
                foreach (string scoringParameter in scoringProfileParams)
                {
                    // Parameter strings are copied as the parser produced them; this class does
                    // not check their format.
                    searchParameters.ScoringParameters.Add(scoringParameter);
                }
            }

            return searchParameters;
        }

        /// <summary>
        /// Adds each facet expression from BuildFacetParameter, or nothing when no facets were
        /// requested.
        /// </summary>
        private void AppendFacets(SearchOptions searchOptions, AzureSearchOptions searchParameters)
        {
            List<string> facetParameter = this.BuildFacetParameter(searchOptions);

            if (facetParameter == null || !facetParameter.Any())
            {
                return;
            }

            foreach (string facet in facetParameter)
            {
                searchParameters.Facets.Add(facet);
            }
        }

        /// <summary>
        /// Order expressions such as "Title desc" are passed to the SDK unchanged.
        /// </summary>
        private void AppendOrderBy(ISearchQuery query, AzureSearchOptions searchParameters)
        {
            if (query.OrderBy == null || query.OrderBy.Count() <= 0)
            {
                return;
            }

            foreach (string orderByField in query.OrderBy)
            {
                searchParameters.OrderBy.Add(orderByField);
            }
        }

        /// <summary>
        /// Fields named here get highlighted fragments in the results; an empty or null list adds
        /// none.
        /// </summary>
        private void AppendHighlightFields(ISearchQuery query, AzureSearchOptions searchParameters)
        {
            if (query.HighlightedFields == null || !query.HighlightedFields.Any())
            {
                return;
            }

            foreach (string x in query.HighlightedFields)
            {
                searchParameters.HighlightFields.Add(x);
            }
        }

        /// <summary>
        /// Restricts matching to the listed fields; when the list is empty, the service searches
        /// all searchable fields.
        /// </summary>
        private void AppendSearchFieldNames(ISearchQuery query, AzureSearchOptions searchParameters)
        {
            if (!query.SearchFields.Any())
            {
                return;
            }

            foreach (string x in query.SearchFields)
            {
                searchParameters.SearchFields.Add(x);
            }
        }

        /// <summary>
        /// Upload and merge are delegated to UpdateIndexInternal, which checks the arguments.
        /// </summary>
        public virtual void UpdateIndex(string indexName, IEnumerable<IDocument> documents)
        {
            UpdateIndexInternal(indexName, documents);
        }

        /// <summary>
        /// Each document is reduced to a single entry, its identity field name and value, which is
        /// all the service needs to delete by key. The projection is lazy and is first enumerated
        /// inside RemoveDocumentsInternal.
        /// </summary>
        public virtual void RemoveDocuments(string indexName, IEnumerable<IDocument> documents)
        {
            RemoveDocumentsInternal(indexName, from d in documents
                                               select new SearchDocument(new Dictionary<string, object> 
                                               { 
                                                   { d.IdentityField.Name, d.IdentityField.Value } 
                                               }));
        }

        /// <summary>
        /// Keys the document by the literal "IdentityField", the field name that CreateIndex marks
        /// as the index key.
        /// </summary>
        public virtual void RemoveDocument(string indexName, IField identityField)
        {
            var documentsToDelete = new SearchDocument[]
            {
                new SearchDocument(new Dictionary<string, object>()
                {
                    {"IdentityField", identityField.Value}
                })
            };

            RemoveDocumentsInternal(indexName, documentsToDelete);
        }

        /// <summary>
        /// Lists all index names and compares them exactly, case included. An empty name or a
        /// failing request gives false; the request error is only logged.
        /// </summary>
        public virtual bool IndexExists(string indexName)
        {
            try
            {
                if (!string.IsNullOrEmpty(indexName))
                {
                    return searchIndexClient.GetIndexNames().Any(name => indexName == name);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Cannot check if the index '{0}' exists! Exception message: {1}", indexName, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Resolves the prefixed name from IndexNameBuilder first. When an alias has that name, the
        /// alias is removed and then every index it pointed to is deleted, using the list captured
        /// before the alias was removed. Otherwise an index with the prefixed name is deleted. An
        /// empty name does nothing, and failures are logged and rethrown as a plain Exception that
        /// names the index.
        /// </summary>
        public virtual void DeleteIndex(string indexName)
        {
            try
            {
                if (!string.IsNullOrEmpty(indexName))
                {
                    string prefixedName = IndexNameBuilder.GetPrefixedIndexName(indexName);
                    var searchAlias = this.searchIndexClient.GetAliases().FirstOrDefault(x => x.Name == prefixedName);

                    if (searchAlias != null)
                    {
                        var aliasIndexes = searchAlias.Indexes;

                        searchIndexClient.DeleteAlias(prefixedName);

                        foreach (string aliasedIndexName in aliasIndexes)
                        {
                            searchIndexClient.DeleteIndex(aliasedIndexName);
                        }
                    }
                    else
                    {
                        searchIndexClient.DeleteIndex(prefixedName);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Cannot delete the index '{0}'! Exception message: {1}", indexName, ex.Message);
                throw new Exception("Cannot delete index " + indexName);
            }
        }

        /// <summary>
        /// Maps each field definition's CLR type to an Azure field type; a definition with any
        /// other type gets no field at all. String fields other than the key are added to the
        /// suggester, so they must stay searchable strings. The index gets a default scoring
        /// profile named after it that weights text matches in Title and, when present, Keywords.
        /// </summary>
        public virtual void CreateIndex(string name, IEnumerable<IFieldDefinition> fieldDefinitions)
        {
            List<string> suggesterFields = new List<string>();
            List<SearchField> searchFields = new List<SearchField>();

            foreach (IFieldDefinition fieldDefinition in fieldDefinitions)
            {
                // A null Type is treated as string.
                if (fieldDefinition.Type == null || fieldDefinition.Type == typeof(string))
                {
                    if (fieldDefinition.Name == "Content")
                    {
                        // Content is searchable and sortable but hidden, so it is matched and can
                        // seed suggestions but is not returned in results.
                        searchFields.Add(new SearchField(fieldDefinition.Name, SearchFieldDataType.String)
                        {
                            IsSearchable = true,
                            IsHidden = true,
                            IsFacetable = false,
                            IsFilterable = false,
                            IsSortable = true
                        });
                        suggesterFields.Add(fieldDefinition.Name);
                    }
                    else if (fieldDefinition.Name == "IdentityField")
                    {
                        // The key field: each document's value here identifies it for
                        // merge-or-upload and delete batches.
                        searchFields.Add(new SearchField("IdentityField", SearchFieldDataType.String)
                        {
                            IsHidden = false,
                            IsKey = true,
                            IsFacetable = false,
                            IsSortable = false,
                        });
                    }
                    else
                    {
                        searchFields.Add(new SearchField(fieldDefinition.Name, SearchFieldDataType.String)
                        {
                            IsSearchable = true,
                            IsFilterable = true,
                            IsFacetable = fieldDefinition.IsFacetable,
                            IsSortable = true
                        });
                        suggesterFields.Add(fieldDefinition.Name);
                    }
                }
                else if (fieldDefinition.Type == typeof(string[]))
                {
                    // Collection fields are searchable and filterable but not sortable. HasAll
                    // filters in BuildQueryFilter rely on the any() form that such collections
                    // allow.
                    searchFields.Add(new SearchField(fieldDefinition.Name, SearchFieldDataType.Collection(SearchFieldDataType.String))
                    {
                        IsSearchable = true,
                        IsFilterable = true,
                        IsFacetable = fieldDefinition.IsFacetable
                    });
                }
                else if (fieldDefinition.Type == typeof(int))
                {
                    searchFields.Add(new SearchField(fieldDefinition.Name, SearchFieldDataType.Int32)
                    {
                        IsFilterable = true,
                        IsSortable = true,
                        IsFacetable = fieldDefinition.IsFacetable
                    });
                }
                else if (fieldDefinition.Type == typeof(double))
                {
                    searchFields.Add(new SearchField(fieldDefinition.Name, SearchFieldDataType.Double)
                    {
                        IsFilterable = true,
                        IsSortable = true,
                        IsFacetable = fieldDefinition.IsFacetable
                    });
                }
                else if (fieldDefinition.Type == typeof(DateTime))
                {
                    // DateTime values are stored as DateTimeOffset; TranslateToAzureSyntax formats
                    // filter values to match, as UTC round-trip strings.
                    searchFields.Add(new SearchField(fieldDefinition.Name, SearchFieldDataType.DateTimeOffset)
                    {
                        IsFilterable = true,
                        IsSortable = true,
                        IsFacetable = fieldDefinition.IsFacetable
                    });
                }
                else if (fieldDefinition.Type == typeof(bool))
                {
                    searchFields.Add(new SearchField(fieldDefinition.Name, SearchFieldDataType.Boolean)
                    {
                        IsFilterable = true,
                        IsSortable = true,
                        IsFacetable = fieldDefinition.IsFacetable
                    });
                }
                else if (fieldDefinition.Type == typeof(LatLng))
                {
                    // Geography point field; values reach it in GeoJSON form through the
                    // "_AddrLatLng" conversion in UpdateIndexInternal.
                    searchFields.Add(new SearchField(
                        fieldDefinition.Name, 
                        SearchFieldDataType.GeographyPoint)
                    {
                        IsFilterable = true,
                        IsSortable = true,
                        IsFacetable = fieldDefinition.IsFacetable
                    });
                }
            }

            // For an index "news", the profile is "news-scoring-profile" and the suggester
            // "news-suggester".
            string scoringProfileName = name + "-scoring-profile";
            var scoringParams = new Dictionary<string, double> { { "Title", 4.0 } };

            // Keywords is weighted only if a Keywords field was created above, while Title gets
            // weight 4.0 unconditionally.
            if (searchFields.Any(x => x.Name == "Keywords"))
            {
                scoringParams.Add("Keywords", 3.0);
            }


            SearchIndex index = new SearchIndex(name)
            {
                Fields = searchFields,
                DefaultScoringProfile = scoringProfileName
            };

            index.ScoringProfiles.Add(new ScoringProfile(scoringProfileName)
            {
                TextWeights = new TextWeights(scoringParams)
            });
            index.Suggesters.Add(new SearchSuggester(name + "-suggester", suggesterFields));

            try
            {
                searchIndexClient.CreateIndex(index);
            }
            catch (Exception ex)
            {
                // Logged, then rethrown so that callers know the index was not created.
                Log.Error("Cannot create the index '{0}'! Exception message: {1}", index.Name, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// GetIndexes returns a lazy pageable sequence, so ToList is what forces a request to the
        /// service. Any failure, including a bad key or host, yields false and is logged with its
        /// inner message.
        /// </summary>
        public virtual bool TestConnectivity()
        {
            bool result = false;
            try
            {
                this.searchIndexClient.GetIndexes().ToList();
                result = true;
            }
            catch (Exception ex)
            {
                Log.Error("Cannot connect to Azure Search service '{0}'!", $"{ex.Message} {ex.InnerException?.Message})");
            }

            return result;
        }

        /// <summary>
        /// Returns one JSON string per scoring profile, keyed by profile name, serialized with
        /// TypeNameHandling.All so that DeserializeScoringSettings can rebuild the SDK types. An
        /// empty name throws; a missing index or a failed request is logged and gives an empty
        /// dictionary.
        /// </summary>
        public Dictionary<string, string> GetScoringSettings(string indexName)
        {
            if (string.IsNullOrEmpty(indexName))
            {
                throw new ArgumentException(indexName);
            }

            var scoringSettings = new Dictionary<string, string>();

            try 
            { 
                SearchIndex index = null;
                try 
                { 
                    index = searchIndexClient.GetIndex(indexName).Value; 
                } 
                catch (Exception ex) 
                { 
                    Log.Error("Index " + indexName + " not found or search service request failed! Message: " + ex.Message); 
                }

                if (index != null && index.ScoringProfiles.Any())
                {
                    foreach (ScoringProfile scoringProfile in index.ScoringProfiles)
                    {
                        var exportSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };

                        scoringSettings.Add(scoringProfile.Name, JsonConvert.SerializeObject(scoringProfile, exportSettings));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("The scoring profiles for index " + indexName + " were not found! Message: " + ex.Message);
            }

            return scoringSettings;
        }

        /// <summary>
        /// Supplied profiles replace existing profiles with the same name and others are kept. For
        /// example, existing A and B plus supplied B' and C leave A, then B', then C. Fields,
        /// suggesters and the default profile are copied from the current index, and the whole
        /// definition is written back with CreateOrUpdateIndex. An empty dictionary returns before
        /// any request, and request errors propagate to the caller.
        /// </summary>
        public void AddScoringProfilesToIndex(string indexName, Dictionary<string, string> scoringSettings)
        {
            if (!scoringSettings.Any())
            {
                return;
            }

            Response<SearchIndex> response = this.searchIndexClient.GetIndex(indexName);
            if (response == null || response.Value == null)
            {
                return;
            }

            SearchIndex index = response.Value;

            List<ScoringProfile> profiles = DeserializeScoringSettings(scoringSettings);

            // The index is rebuilt from its existing fields, suggesters, default scoring profile and
            // the current profiles that the supplied ones do not replace, plus the supplied profiles.
            var searchIndex = new SearchIndex(indexName, index.Fields) { DefaultScoringProfile = index.DefaultScoringProfile };

            // Keeps the current profiles that are not being replaced, in their existing order,
            // ahead of the supplied ones.
            foreach (var profile in index.ScoringProfiles.Where(p => profiles?.Any(x => x.Name == p.Name) != true))
            {
                searchIndex.ScoringProfiles.Add(profile);
            }
            profiles?.ForEach(profile => searchIndex.ScoringProfiles.Add(profile));

            foreach (var suggestor in index.Suggesters)
            {
                searchIndex.Suggesters.Add(suggestor);
            }

            this.searchIndexClient.CreateOrUpdateIndex(searchIndex);
        }

        /// <summary>
        /// Produces one facet expression per requested field, in the request order. A plain field
        /// becomes "Category,count:N", where N is MaxFacetFieldsCount from SearchConfig.
        /// IntervalRange takes precedence and gives "Price,interval:100". Custom ranges flatten
        /// every non-null From and To into one list, so ranges 0–10 and 10–20 give
        /// "Price,values:0|10|10|20". Returns null when no facets are requested.
        /// </summary>
        protected virtual List<string> BuildFacetParameter(SearchOptions searchOptions)
        {
            if (searchOptions.Facets == null || !searchOptions.Facets.Any<FacetField>())
            {
                return null;
            }
            int maxFacetsFieldsCount = this.GetMaxFacetsFieldsCount();
            var list = new List<string>();
            foreach (FacetField facet in searchOptions.Facets)
            {
                string item = string.Format("{0},count:{1}", facet.FieldName, maxFacetsFieldsCount);
                if (facet.IntervalRange != null)
                {
                    item = facet.FieldName + ",interval:" + facet.IntervalRange;
                }
                else if (facet.CustomIntervals != null)
                {
                    List<string> values = new List<string>();
                    foreach (CustomFacetRange range in facet.CustomIntervals)
                    {
                        if (range.From != null)
                        {
                            values.Add(SearchFacetsExtensions.FormatDecimalSeparator(range.From));
                        }
                        if (range.To != null)
                        {
                            values.Add(SearchFacetsExtensions.FormatDecimalSeparator(range.To));
                        }
                    }
                    item = facet.FieldName + ",values:" + string.Join("|", values);
                }
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Blank arguments fall back to the configured service name and admin key.
        /// </summary>
        private SearchIndexClient GetSearchIndexClient(string serviceName = null, string serviceKey = null)
        {
            NameValueCollection parameters = Config.Get<SearchConfig>().SearchServices[ServiceName].Parameters;
            string azureSearchServiceName = !string.IsNullOrWhiteSpace(serviceName) ? serviceName : parameters[AzureSearchServiceName];
            string azureSearchServiceAdminKey = !string.IsNullOrWhiteSpace(serviceKey) ? serviceKey : parameters[AzureServiceAdminKey];

            return new SearchIndexClient(GetEndpointUrl(parameters, azureSearchServiceName), new AzureKeyCredential(azureSearchServiceAdminKey));
        }

        private Uri GetEndpointUrl(NameValueCollection parameters, string azureSearchServiceName)
        {
            string dnsSuffix = string.IsNullOrEmpty(parameters[SearchDnsSuffix]) ? DefaultDNSSuffix : parameters[SearchDnsSuffix];

            return new Uri("https://" + azureSearchServiceName + "." + dnsSuffix);
        }

        /// <summary>
        /// A new client is built on each call, pointing at one index, from the configured name and
        /// key.
        /// </summary>
        private SearchClient GetSearchClient(string indexName)
        {
            NameValueCollection parameters = Config.Get<SearchConfig>().SearchServices[ServiceName].Parameters;
            string azureSearchServiceName = parameters[AzureSearchServiceName];
            string azureSearchServiceAdminKey = parameters[AzureServiceAdminKey];

            return new SearchClient(GetEndpointUrl(parameters, azureSearchServiceName), 
                indexName: indexName, 
                credential: new AzureKeyCredential(azureSearchServiceAdminKey));
        }

        /// <summary>
        /// Each value must be a JSON string carrying the type metadata written by
        /// GetScoringSettings. The dictionary keys are ignored, and the profile's name comes from
        /// the JSON itself.
        /// </summary>
        private List<ScoringProfile> DeserializeScoringSettings(Dictionary<string, string> scoringSettings)
        {
            List<ScoringProfile> profiles = new List<ScoringProfile>();

            // Deserialize scoring profiles and creates similar serialize settings to the ones used when GetScoringSettings
            // was called to serialize the profile.

            if (scoringSettings.Any())
            {
                foreach (string scoringSettingsValue in scoringSettings.Values)
                {
                    var importSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };

                    profiles.Add(JsonConvert.DeserializeObject<ScoringProfile>(scoringSettingsValue, importSettings));
                }
            }

            return profiles;
        }

        private string ApplySearchOptions(string queryText, bool isExactMatchEnabled, SearchOptions searchOptions)
        {
            if (!isExactMatchEnabled)
            {
                queryText = (!queryText.EndsWith("*")) ? (queryText + "*") : queryText;

                if (searchOptions.SearchType == SearchType.Lucene)
                {
                    queryText = queryText.Replace("*", string.Empty);
                    queryText = RemoveSpecialSymbols(queryText, this.charsToEscapeLuceneQuerySyntax);
                    queryText = "/.*" + queryText + ".*/";
                }
            }

            return queryText;
        }

        /// <summary>
        /// Prefixes each listed character with a backslash and leaves other characters untouched;
        /// "a(b)" with the Lucene set gives "a\(b\)".
        /// </summary>
        private string RemoveSpecialSymbols(string searchText, char[] charsToEscape)
        {
            StringBuilder sb = new StringBuilder();

            foreach (char ch in searchText)
            {
                if (charsToEscape.Contains(ch))
                {
                    sb.Append(string.Format("\\{0}", ch));
                }
                else
                {
                    sb.Append(ch);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// An empty sequence returns without contacting the service. All documents go in one delete
        /// batch, not split by AzureDocumentChunkLimit, and a failure is logged and rethrown.
        /// </summary>
        private void RemoveDocumentsInternal(string indexName, IEnumerable<SearchDocument> documentsToDelete)
        {
            if (string.IsNullOrEmpty(indexName))
            {
                throw new ArgumentNullException("indexName");
            }
            if (documentsToDelete == null)
            {
                throw new ArgumentNullException("identityFields");
            }

            if (!documentsToDelete.Any())
            {
                return;
            }

            SearchClient searchClient = GetSearchClient(indexName);

            IndexDocumentsBatch<SearchDocument> batch = IndexDocumentsBatch.Delete(documentsToDelete);

            try
            {
                searchClient.IndexDocuments<SearchDocument>(batch);
            }
            catch (Exception ex)
            {
                Log.Error("Cannot delete '{0}' from index {1}! Exception message: {2}", documentsToDelete, indexName, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Sends documents in batches of AzureDocumentChunkLimit, each with one MergeOrUpload call,
        /// so existing documents with the same key are merged and new ones are uploaded. When a
        /// batch fails, the error is logged and rethrown; earlier batches stay applied and later
        /// ones are not sent.
        /// </summary>
        private void UpdateIndexInternal(string indexName, IEnumerable<IDocument> documents)
        {
            if (string.IsNullOrEmpty(indexName))
            {
                throw new ArgumentNullException("indexName");
            }

            if (documents == null)
            {
                throw new ArgumentNullException("documents");
            }

            SearchClient searchClient = GetSearchClient(indexName);

            // With 1,200 documents, OnBatchesOf yields batches of 500, 500 and 200.
            foreach (IDocument[] documentBatch in documents.OnBatchesOf(AzureDocumentChunkLimit))
            {
                List<SearchDocument> list = new List<SearchDocument>();
                foreach (IDocument document in documentBatch)
                {
                    SearchDocument azureDocument = new SearchDocument();
                    foreach (IField field in document.Fields)
                    {
                        object val = field.Value;

                        // Such fields must hold a JSON string of a LatLng; it is turned into a
                        // GeoJSON point whose coordinates are longitude first, then latitude, as
                        // GeoJSON requires.
                        if (val != null && field.Name.EndsWith("_AddrLatLng"))
                        {
                            LatLng latLng = JsonConvert.DeserializeObject<LatLng>((string)val);
                            val = new { type = "Point", coordinates = new double[2] { latLng.Lng, latLng.Lat } };
                        }
                        
                        azureDocument[field.Name] = val;
                    }

                    list.Add(azureDocument);
                }

                IndexDocumentsBatch<SearchDocument> batch = IndexDocumentsBatch.MergeOrUpload(list);

                try
                {
                    searchClient.IndexDocuments(batch);
                }
                catch (Exception ex)
                {
                    Log.Error("Cannot update the index '{0}'! Exception message: {1}", indexName, ex.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds a parenthesised expression from the group's terms joined by the group operator,
        /// followed by the expressions of its subgroups. An And group with terms "a" and "b" and an
        /// Or subgroup holding "c" gives "(a* + b* + (c*))" in a standard search. Repeated term
        /// texts within one group are emitted once. A group that yields nothing returns an empty
        /// string instead of "()".
        /// </summary>
        private string BuildSearchExpression(ISearchGroup searchGroup, IEnumerable<string> searchFields, bool enableExactMatch, SearchOptions searchOptions)
        {
            StringBuilder expressionBuilder = new StringBuilder();
            HashSet<string> termCache = new HashSet<string>();

            expressionBuilder.Append("(");

            string groupOperator = GetGroupOperator(searchGroup, searchOptions);

            foreach (ISearchTerm term in searchGroup.Terms)
            {
                string termText = term.Value.ToString();
                if (!termCache.Contains(termText))
                {
                    // Length 1 means only the opening parenthesis has been written, so no operator
                    // precedes the first term.
                    if (expressionBuilder.Length > 1)
                    {
                        expressionBuilder.Append(groupOperator);
                    }

                    string escapedTermText = ApplySearchOptions(termText, enableExactMatch, searchOptions);

                    // In standard search, unless configured otherwise, whitespace inside a term is
                    // turned into "+" so that every word is required.
                    if (searchOptions.SearchType == SearchType.Standard && !ShouldCombineSearchTermsWithOR)
                    {
                        escapedTermText = ConcatSearchTerms(escapedTermText);
                    }

                    expressionBuilder.Append(escapedTermText);

                    // Duplicates are detected on the raw term text, before the search options
                    // change it.
                    termCache.Add(termText);
                }
            }

            StringBuilder innerExpression = new StringBuilder();
            bool addedOperator = false;

            foreach (ISearchGroup innerSearchGroup in searchGroup.Groups)
            {
                if (innerExpression.Length > 0)
                {
                    innerExpression.Append(groupOperator);
                }

                var innerGroupExpression = BuildSearchExpression(innerSearchGroup, searchFields, enableExactMatch, searchOptions);
                // Only one operator is added between the terms and the subgroups, and none when the
                // group has no terms of its own. Checking against string.Empty skips groups that
                // turned out empty.
                if (innerGroupExpression != string.Empty && !addedOperator && expressionBuilder.Length > 1)
                {
                    addedOperator = true;
                    expressionBuilder.Append(groupOperator);
                }

                innerExpression.Append(innerGroupExpression);
            }

            expressionBuilder.Append(innerExpression.ToString());
            expressionBuilder.Append(")");

            // Length 2 is exactly "()", a group with no terms and no non-empty subgroups.
            if (expressionBuilder.Length != 2)
            {
                return expressionBuilder.ToString();
            }    

            return string.Empty;
        }

        /// <summary>
        /// Simple syntax uses " + " for And and " | " for any other operator; Lucene uses " AND "
        /// and " OR ".
        /// </summary>
        private string GetGroupOperator(ISearchGroup searchGroup, SearchOptions searchOptions)
        {
            if (searchOptions.SearchType != SearchType.Lucene)
            {
                if (searchGroup.Operator == QueryOperator.And)
                {
                    return " + ";
                }

                return " | ";

            }

            if (searchGroup.Operator == QueryOperator.And)
            {
                return " AND ";
            }

            return " OR ";
        }

        /// <summary>
        /// Escapes the simple syntax characters first, so the "+" signs inserted afterwards stay
        /// unescaped and act as AND operators. For example, "red  car*" becomes "red+car*": the run
        /// of spaces collapses into one "+", and "*" is kept as the prefix operator.
        /// </summary>
        private string ConcatSearchTerms(string searchTerm)
        {
            int spaces = searchTerm.Count(char.IsWhiteSpace);

            searchTerm = RemoveSpecialSymbols(searchTerm, this.charsToEscapeSimpleQuerySyntax);

            if (spaces > 0)
            {
                searchTerm = Regex.Replace(searchTerm, "\\s+", "+");
            }

            return searchTerm;
        }

        /// <summary>
        /// Formats a clause value as an OData literal. A DateTime becomes a UTC round-trip string.
        /// A string is single-quoted with its quotes doubled, so O'Brien becomes 'O''Brien'.
        /// Decimals and floating-point numbers use invariant culture, so 1.5 stays "1.5" under any
        /// culture, and bools become "true" or "false". Other types are returned unchanged.
        /// </summary>
        private object TranslateToAzureSyntax(object value)
        {
            if (value is DateTime)
            {
                DateTime dateValue = (DateTime)value;
                value = dateValue.ToUniversalTime().ToString("o");

            }
            else if (value is string)
            {
                value = ((string)value).Replace("'", "''");
                value = string.Format("'{0}'", value);
            }
            // This is a separate if, not an else-if. Decimals, doubles and floats are formatted
            // without regard to culture, and bools in lower case.
            if (value is decimal || value is double || value is float)
            {
                value = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            else if (value is bool)
            {
                value = value.ToString().ToLowerInvariant();
            }

            return value;
        }

        /// <summary>
        /// Turns a filter tree into a parenthesised OData expression. An And filter with Category
        /// eq "News" and Views gt 10 gives "(Category eq 'News' and Views gt 10)". Subgroups are
        /// appended in their own parentheses after the clauses, joined by the same operator, and a
        /// filter with neither clauses nor groups yields "()".
        /// </summary>
        private string BuildQueryFilter(ISearchFilter filter)
        {
            StringBuilder filterBuilder = new StringBuilder();
            filterBuilder.Append("(");
            string logicOperator = filter.Operator == QueryOperator.And ? " and " : " or ";

            foreach (ISearchFilterClause clause in filter.Clauses)
            {
                // As in BuildSearchExpression, a length of 1 means nothing follows the opening
                // parenthesis yet.
                if (filterBuilder.Length > 1)
                {
                    filterBuilder.Append(logicOperator);
                }

                object value = TranslateToAzureSyntax(clause.Value);

                switch (clause.FilterOperator)
                {
                    case FilterOperator.Eq:
                        filterBuilder.Append(string.Format("{0} eq {1}", clause.Field, value));
                        break;
                    case FilterOperator.HasAll:
                        // HasAll tests whether the collection field holds the given value.
                        filterBuilder.Append(string.Format("{0}/any(t: t eq {1})", clause.Field, value));
                        break;
                    case FilterOperator.Gt:
                        filterBuilder.Append(string.Format("{0} gt {1}", clause.Field, value));
                        break;
                    case FilterOperator.Lt:
                        filterBuilder.Append(string.Format("{0} lt {1}", clause.Field, value));
                        break;
                    case FilterOperator.Neq:
                        filterBuilder.Append(string.Format("{0} ne {1}", clause.Field, value));
                        break;
                    case FilterOperator.GtEq:
                        filterBuilder.Append(string.Format("{0} ge {1}", clause.Field, value));
                        break;
                    case FilterOperator.LtEq:
                        filterBuilder.Append(string.Format("{0} le {1}", clause.Field, value));
                        break;
                }
            }

            // One operator separates the clause list from the subgroups, and only when both exist.
            if (filter.Clauses.Any() && filter.Groups.Any())
            {
                filterBuilder.Append(logicOperator);
            }

            StringBuilder innerFilter = new StringBuilder();

            foreach (ISearchFilter innerSearchFilter in filter.Groups)
            {
                if (innerFilter.Length > 0)
                {
                    innerFilter.Append(logicOperator);
                }

                innerFilter.Append(BuildQueryFilter(innerSearchFilter));
            }

            filterBuilder.Append(innerFilter.ToString());
            filterBuilder.Append(")");

            return filterBuilder.ToString();
        }

        /// <summary>
        /// Read from configuration on every call. It is true only when the parameter parses as a
        /// boolean true; a missing or unparsable value gives false.
        /// </summary>
        private bool ShouldCombineSearchTermsWithOR
        {
            get
            {
                return bool.TryParse(Config.Get<SearchConfig>().SearchServices[ServiceName].Parameters[CombineSearchTermsWithOr], out bool result) && result;
            }
        }

        private int GetMaxFacetsFieldsCount()
        {
            return Config.Get<SearchConfig>().MaxFacetFieldsCount;
        }

        /// <summary>
        /// Creates an alias named newIndexName that points at indexName, and leaves the existing
        /// index in place. DeleteIndex later resolves such an alias and deletes the index behind
        /// it. Failures are logged and rethrown as a plain Exception.
        /// </summary>
        public void RenameIndex(string indexName, string newIndexName)
        {
            try
            {
                if (!string.IsNullOrEmpty(indexName))
                {
                    searchIndexClient.CreateAlias(new SearchAlias(newIndexName, indexName));
                }
            }
            catch (Exception ex)
            {
                Log.Error("Cannot rename the index '{0}'! Exception message: {1}", newIndexName, ex.Message);
                throw new Exception("Cannot rename the index " + newIndexName);
            }
        }

        /// <summary>
        /// Nested logger that hides the platform's Log inside this class. Every message is passed
        /// through string.Format, so literal braces in a message with no arguments would break
        /// formatting.
        /// </summary>
        public static class Log
        {
            internal static void WriteFormat(string category, string format, params object[] args)
            {
                Telerik.Sitefinity.Abstractions.Log.Write(string.Format(format, args), category);
            }

            internal static void Error(string format, params object[] args)
            {
                // Writes to the error-log category of the configuration policy.
                WriteFormat(ConfigurationPolicy.ErrorLog.ToString(), format, args);
            }
        }
    }
}
