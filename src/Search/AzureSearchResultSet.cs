/*
 * Adapts an Azure Search response into a Sitefinity result set, so that Sitefinity search code can
 * read the hit count and facets and enumerate documents. Enumerating maps each hit into a
 * document. Its fields are the stored fields, followed by the score, a highlight string and a list
 * of plain-text suggestions. Highlight snippets from the service mark matches with em tags, which
 * are rewritten into the site's highlight markup. The same snippets, with tags removed and
 * whitespace collapsed, become the suggestions.
 */
using Azure.Search.Documents.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Telerik.Sitefinity.Search.Facets;
using Telerik.Sitefinity.Services.Search.Data;
using Telerik.Sitefinity.Services.Search.Model;
using Telerik.Sitefinity.Services.Search.Publishing;
namespace Zalrivel.Sitefinity.Utils.Search
{
public class AzureSearchResultSet : IResultSet, IEnumerable<IDocument>, IEnumerable
{
    private const string OldPreTag = "<em>";

    private const string NewPreTag = "<strong class=\"sfHighlight\">";

    private const string OldPostTag = "</em>";

    private const string NewPostTag = "</strong>";

    private readonly SearchResults<SearchDocument> documentSearchResult;

    private readonly IEnumerable<FacetField> requestedFacets;

    private const string SearchResultsSeparator = ", ";

    /// <summary>
    /// Returns 0 when the response carries no total count.
    /// </summary>
    public int HitCount
    {
        get
        {
            if (!documentSearchResult.TotalCount.HasValue)
            {
                return 0;
            }
            return (int)documentSearchResult.TotalCount.Value;
        }
    }

    /// <summary>
    /// Built anew on every access from the facets the service returned for the requested fields.
    /// </summary>
    public IDictionary<string, IList<FacetResponse>> Facets
    {
        get
        {
            // Each requested facet gets the buckets the service returned for its field.
            var facets = new Dictionary<string, IList<FacetResponse>>();
            if (requestedFacets == null || documentSearchResult.Facets == null)
            {
                return facets;
            }
            foreach (FacetField facet in requestedFacets)
            {
                // Only requested fields present in the response get an entry; other returned
                // facets are dropped. A null bucket count becomes 0, and Value, From and To are
                // converted using the requested field type.
                if (documentSearchResult.Facets.TryGetValue(facet.FieldName, out IList<FacetResult> buckets))
                {
                    facets[facet.FieldName] = buckets.Select(b => new FacetResponse
                    {
                        FacetKey = b.Value.ConvertResponseValueToString(facet.FieldType),
                        Count = b.Count ?? 0,
                        From = b.From.ConvertResponseValueToString(facet.FieldType),
                        To = b.To.ConvertResponseValueToString(facet.FieldType)
                    }).ToList();
                }
            }
            return facets;
        }
    }

    public AzureSearchResultSet(SearchResults<SearchDocument> response, IEnumerable<FacetField> facets)
    {
        documentSearchResult = response;
        requestedFacets = facets;
    }

    public IEnumerator<IDocument> GetEnumerator()
    {
        // Select defers the mapping, so documents are built as the caller enumerates, and again on
        // each new enumeration.
        return documentSearchResult.GetResults().Select(GetDocumentWithAdditionalFields).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Stored fields come first, followed by the fixed fields Score, HighLighterResult and
    /// SuggestionsField. The resulting document names "IdentityField" as its identity field.
    /// </summary>
    private IDocument GetDocumentWithAdditionalFields(SearchResult<SearchDocument> searchResult)
    {
        List<IField> list = new List<IField>();
        foreach (string key in searchResult.Document.Keys)
        {
            list.Add(new Field
            {
                Name = key,
                Value = searchResult.Document[key]
            });
        }
        list.Add(new Field
        {
            Name = "Score",
            Value = searchResult.Score
        });
        // Highlights and suggestions are produced in the same pass over the snippets.
        string highlights = GetHighlights(searchResult, out List<string> suggestions);
        list.Add(new Field
        {
            Name = "HighLighterResult",
            Value = highlights
        });
        list.Add(new Field
        {
            Name = "SuggestionsField",
            Value = suggestions
        });
        return new Telerik.Sitefinity.Services.Search.Model.Document(list, "IdentityField");
    }

    /// <summary>
    /// Take highlights Title: ["a &lt;em&gt;cat&lt;/em&gt;"] and Body: ["&lt;em&gt;cat&lt;/em&gt;\n
    /// z"]. The result is "a &lt;strong class=\"sfHighlight\"&gt;cat&lt;/strong&gt;, &lt;strong
    /// class=\"sfHighlight\"&gt;cat&lt;/strong&gt;\n  z", and the suggestions are ["a cat", "cat
    /// z"].
    /// </summary>
    private string GetHighlights(SearchResult<SearchDocument> searchResult, out List<string> suggestions)
    {
        suggestions = new List<string>();
        string text = string.Empty;
        if (searchResult.Highlights != null)
        {
            foreach (string key in searchResult.Highlights.Keys)
            {
                // The separator goes between fields only once some text has been collected, so the
                // string never starts with ", ".
                if (!string.IsNullOrEmpty(text))
                {
                    text += SearchResultsSeparator;
                }
                IList<string> snippets = searchResult.Highlights[key];
                List<string> highlightedSnippets = new List<string>();
                foreach (string snippet in snippets)
                {
                    // Removing the tags and collapsing every run of whitespace into a single space
                    // yields plain text.
                    suggestions.Add(Regex.Replace(snippet.Replace(OldPreTag, string.Empty).Replace(OldPostTag, string.Empty), "\\s+", " ", RegexOptions.Multiline));
                    highlightedSnippets.Add(GetHighlightedContent(snippet));
                }
                // Snippets within one field are joined with the same ", " separator that is used
                // between fields.
                text += highlightedSnippets.Aggregate((i, j) => i + SearchResultsSeparator + j);
            }
        }
        return text;
    }

    /// <summary>
    /// Only the tag text is swapped; the rest of the snippet is kept exactly as the service
    /// returned it.
    /// </summary>
    private string GetHighlightedContent(string content)
    {
        content = content.Replace(OldPreTag, NewPreTag);
        content = content.Replace(OldPostTag, NewPostTag);
        return content;
    }
}
}
