/*
 * Extends the platform's Azure search service with geolocation filter and sort expressions, an
 * autocomplete call made directly against the Azure Search REST API, and index creation that
 * retypes fields claimed by registered special-field readers. The service name, admin key and DNS
 * suffix come from this service's parameters in the search configuration, read when the instance
 * is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Locations;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;
using Zalrivel.Sitefinity.Utils.Search.Interfaces;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;
using System.Collections.Specialized;
using Ninject;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.Configuration;
using Telerik.Sitefinity.Services.Search;
using Telerik.Sitefinity.Services.Search.Configuration;

namespace Zalrivel.Sitefinity.Utils.Search
{
    public class ZalrivelAzureSearch : AzureSearchService, IExtendedSearchService
    {
        private readonly NameValueCollection _searchServiceParameters;

        public ZalrivelAzureSearch()
        {
            // Looks up the search service entry named by the base class's ServiceName.
            this._searchServiceParameters = this.GetSearchServiceParameters();
        }

        public void AddGeolocationClause(SearchFilter filter, LatLng referenceLocation, string locationField, double distanceInKm, FilterOperator filterOperator)
        {
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            if (referenceLocation == null)
            {
                throw new ArgumentNullException("referenceLocation");
            }

            if (string.IsNullOrWhiteSpace(locationField))
            {
                throw new ArgumentNullException("locationField");
            }

            if (distanceInKm < 0)
            {
                throw new ArgumentException("Invalid distanceInKm.  Must be greater than or equal to 0.");
            }

            // The point is written longitude first, then latitude, as the OData geography literal
            // requires. The numbers are written in the invariant culture, with a decimal point.
            var searchClause = FormattableString.Invariant($"geo.distance({locationField},geography'POINT({referenceLocation.Lng} {referenceLocation.Lat})')");

            // The expression, distance and operator form one clause; for field Location and a
            // point with longitude -79.4 and latitude 43.6, the expression is
            // geo.distance(Location,geography'POINT(-79.4 43.6)'), compared against distanceInKm
            // by filterOperator.
            filter.AddClause(new SearchFilterClause(searchClause, distanceInKm, filterOperator));
        }

        public string GetGeolocationSortTerm(LatLng referenceLocation, string locationField)
        {
            if (referenceLocation == null)
            {
                throw new ArgumentNullException("referenceLocation");
            }

            if (string.IsNullOrWhiteSpace(locationField))
            {
                throw new ArgumentNullException("locationField");
            }

            // Returns the same distance expression as the filter clause, with a space after the
            // comma, for use as a sort term.
            return FormattableString.Invariant($"geo.distance({locationField}, geography'POINT({referenceLocation.Lng} {referenceLocation.Lat})')");
        }

        public IList<string> Autocomplete(string searchString, string indexName, int top = 5, IList<string> searchFields = null)
        {
            if (string.IsNullOrWhiteSpace(indexName))
            {
                throw new ArgumentNullException("indexName");
            }

            // The web and JSON helpers are resolved from the Ninject kernel on each call rather
            // than through the constructor.
            var ninjectKernel = ObjectFactory.Resolve<IKernel>();
            var webContent = ninjectKernel.Get<IWebContent>();
            var jsonProvider = ninjectKernel.Get<IJsonProvider>();

            // https://docs.microsoft.com/en-us/rest/api/searchservice/get-autocomplete-results#autocompletemode
            var suggesterName = indexName + "-suggester";
            // The admin key is sent as the api-key header. The suggester name follows the pattern
            // index name plus "-suggester", so index "pages" uses "pages-suggester".
            var apiKey = this._searchServiceParameters[AzureServiceAdminKey];
            var serviceName = this._searchServiceParameters[AzureSearchServiceName];
            // A missing or empty DNS suffix falls back to the default Azure suffix; the endpoint
            // is then built from the service name, the suffix and the index name.
            var suffix = string.IsNullOrEmpty(this._searchServiceParameters[SearchDnsSuffix]) ? "search.windows.net" : this._searchServiceParameters[SearchDnsSuffix];
            var endpoint = "https://" + serviceName + "." + suffix + "/indexes/" + indexName + "/docs/autocomplete";
            if (searchFields == null)
            {
                // Without explicit fields, autocomplete matches against Content, Summary and
                // Title.
                searchFields = new List<string>
                {
                    "Content",
                    "Summary",
                    "Title"
                };
            }

            // The request asks for at most top suggestions, with fuzzy matching against the chosen
            // fields.
            var response = webContent.GetContent(endpoint, "GET", new Dictionary<string, string>
            {
                { "search", searchString },
                { "suggesterName", suggesterName },
                { "autocompleteMode", "oneTermWithContext" },
                { "api-version", "2017-11-11-Preview" },
                { "$top", top.ToString() },
                { "fuzzy", "true" },
                // The contents in this field, it can match what the user has entered
                { "searchFields", string.Join(",", searchFields) }
            }, new Dictionary<string, string>
            {
                { "api-key", apiKey}
            });

            // Used only for its type: the decoded result takes this shape, which is what lets
            // parsed.value be read below.
            var exampleResponse = new
            {
                value = new[]
                {
                    new { text = "", queryPlusText = "" }
                }.ToList()
            };

            var parsed = jsonProvider.DecodeAnonymous(response, exampleResponse);

            // Only the text of each suggestion is returned, in response order; queryPlusText is
            // ignored.
            return parsed.value.Select(x => x.text).ToList();
        }

        public override void CreateIndex(string name, IEnumerable<IFieldDefinition> fieldDefinitions)
        {
            var ninjectKernel = ObjectFactory.Resolve<IKernel>();
            var specialFieldReaders = ninjectKernel.GetAll<SpecialFields.Interfaces.IIndexSpecialFieldReader>();

            // The definitions are materialized once, so the objects edited in the loop are the
            // same objects passed to the base method.
            var toEdit = fieldDefinitions.ToList();

            foreach (var definition in toEdit)
            {
                // See if this is a configured type
                var specialFieldReader = specialFieldReaders.FirstOrDefault(x => x.IsType(definition.Name));

                if (specialFieldReader != null)
                {
                    // Fields mapped to string keep the type they already had; any other reader
                    // type replaces the definition's type.
                    if (specialFieldReader.IndexDataType != typeof(string))
                    {
                        definition.Type = specialFieldReader.IndexDataType;
                    }
                }
            }

            base.CreateIndex(name, toEdit);
        }

        private NameValueCollection GetSearchServiceParameters()
        {
            return Config.Get<SearchConfig>().SearchServices[ServiceName].Parameters;
        }
    }
}
