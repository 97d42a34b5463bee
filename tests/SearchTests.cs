/*
 * Tests the kernel's ISearchService against one shared index built by the Catalog fixture, plus
 * throwaway indexes in single tests. Catalog creates a twelve-field index and loads four vehicles
 * a to d; helpers write results as the concatenated identity values in result order, so ca means c
 * first and then a. Find calls the concrete service's Search with options, Filter and Group build
 * filters and expression groups from flat argument lists, and Filtered orders by Year so expected
 * strings are stable. The tests cover filtering, ordering, paging, highlighting, scoring profiles,
 * index management, connectivity, geo distance, autocomplete, model loading, culture-independent
 * numbers, expression syntax and facets.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Ninject;
using Telerik.Sitefinity.Search;
using Telerik.Sitefinity.Search.Facets;
using Telerik.Sitefinity.Services.Search;
using Telerik.Sitefinity.Services.Search.Data;
using Telerik.Sitefinity.Services.Search.Model;
using Telerik.Sitefinity.Services.Search.Publishing;
using Xunit;
using Zalrivel.Sitefinity.Utils.Locations;
using Zalrivel.Sitefinity.Utils.Search;
using Zalrivel.Sitefinity.Utils.Search.Interfaces;
using static Telerik.Sitefinity.Services.Search.FilterOperator;
using static Telerik.Sitefinity.Services.Search.QueryOperator;
using SearchOptions = Telerik.Sitefinity.Search.SearchOptions;

namespace Zalrivel.Sitefinity.Utils.Tests;
/// <summary>The kernel's ISearchService against the Azure Search stand-in.</summary>
public class SearchTests : IClassFixture<SearchTests.Catalog>
{
    /// <summary>
    /// Stored in vehicle a's string array next to the non-Guid value x, and read back by
    /// GetGuidsFromStringArray.
    /// </summary>
    public static readonly Guid TagId = Guid.NewGuid();

    /// <summary>Four vehicles; field types partly from special-field suffixes.</summary>
    public class Catalog : IDisposable
    {
        /// <summary>
        /// xUnit creates one Catalog for all tests of this class and disposes it after them, so the
        /// index gets a fresh name and is deleted once at the end.
        /// </summary>
        public readonly ISearchService Service = Host.Start().Get<ISearchService>();
        public readonly string Index = NewName();

        public Catalog()
        {
            // Only Year gets an explicit int type; the others take their type from the
            // special-field suffix where they have one, and every field except the LatLng one is
            // facetable.
            Service.CreateIndex(Index, new[] { "IdentityField", "Title", "Content", "Summary", "Kind", "Year", "Price_Int", "Rating_Double",
                "Published_DT", "Active_Bool", "Tags_SArr", "Location_AddrLatLng" }.Select(n => new FieldDefinition { Name = n,
                Type = n == "Year" ? typeof(int) : null, IsFacetable = !n.EndsWith("LatLng") }));
            // Kind and Summary come from the title's second word, so Red car gives Kind car and
            // Summary cars; null values such as c's rating, date and tags are left out by Doc, and
            // the location is stored as JSON text of Lat and Lng.
            IDocument Vehicle(string id, string title, string content, int year, int price, double? rating, bool active, double lat, double lng,
                DateTime? published = null, string[] tags = null) => Doc("IdentityField", id, "Title", title, "Content", content,
                "Summary", title.Split(' ')[1] + "s", "Kind", title.Split(' ')[1], "Year", year, "Price_Int", price, "Rating_Double", rating,
                "Active_Bool", active, "Location_AddrLatLng", $"{{\"Lat\":{lat},\"Lng\":{lng}}}", "Published_DT", published, "Tags_SArr", tags);
            // Years rise from a to d (1995, 2005, 2010, 2015), so ordering by Year gives a, b, c,
            // d.
            Service.UpdateIndex(Index, new[]
            {
                Vehicle("a", "Red car", "Fast red sports car", 1995, 300, 4.5, true, 52.37, 4.89,
                    new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), new[] { TagId.ToString(), "x" }),
                Vehicle("b", "Blue car", "Slow blue family car", 2005, 150, 3.25, false, 51.92, 4.48,
                    new DateTime(2021, 6, 1, 0, 0, 0, DateTimeKind.Utc), new[] { "y" }),
                Vehicle("c", "Red bike", "Light red city bike", 2010, 20, null, true, 52.09, 5.12),
                Vehicle("d", "O'Neil boat", "Green boat of O'Neil", 2015, 150, 1.5, true, 48.86, 2.35)
            });
        }

        public void Dispose() => Service.DeleteIndex(Index);
    }

    readonly Catalog _c;

    public SearchTests(Catalog catalog) { _c = catalog; }

    /// <summary>
    /// The N format gives 32 hex digits without dashes, so every index name is new.
    /// </summary>
    static string NewName() => "t-" + Guid.NewGuid().ToString("N");

    /// <summary>
    /// Takes name, value pairs and drops pairs whose value is null, so an absent field stays absent
    /// rather than stored as null; Doc("IdentityField", "a") yields one field, and IdentityField is
    /// the document key.
    /// </summary>
    static IDocument Doc(params object[] nameValues) => new Document(Enumerable.Range(0, nameValues.Length / 2).Where(i => nameValues[2 * i + 1] != null)
        .Select(i => (IField)new Field { Name = (string)nameValues[2 * i], Value = nameValues[2 * i + 1] }), "IdentityField");

    static string Ids(IResultSet results) => string.Concat(results.Select(d => (string)d.GetValue("IdentityField")));

    /// <summary>
    /// Casts to AzureSearchService because this Search overload takes SearchOptions; Take 10 covers
    /// all four documents, and options default to a standard search.
    /// </summary>
    IResultSet Find(string text = "*", ISearchFilter filter = null, ISearchGroup group = null, SearchOptions options = null,
        bool exact = false, params string[] orderBy) =>
        ((AzureSearchService)_c.Service).Search(new SearchQuery { IndexName = _c.Index, Text = text, Filter = filter,
            SearchGroup = group, EnableExactMatch = exact, OrderBy = orderBy, Take = 10 }, options ?? new SearchOptions(SearchType.Standard));

    string Filtered(QueryOperator op, params object[] clauses) => Ids(Find(filter: Filter(op, clauses), orderBy: "Year"));

    static SearchFilter Filter(QueryOperator op, params object[] clauses)
    {
        var filter = new SearchFilter { Operator = op };
        // Clauses come as triples of field, value and operator, so the argument count must be a
        // multiple of three.
        for (var i = 0; i < clauses.Length; i += 3)
            filter.AddClause(new SearchFilterClause((string)clauses[i], clauses[i + 1], (FilterOperator)clauses[i + 2]));
        return filter;
    }

    /// <summary>
    /// String arguments become terms and ISearchGroup arguments become child groups, each in the
    /// given order; Group(And) alone has neither.
    /// </summary>
    static SearchGroup Group(QueryOperator op, params object[] termsAndGroups) => new SearchGroup { Operator = op,
        Terms = termsAndGroups.OfType<string>().Select(t => (ISearchTerm)new SearchTerm { Value = t }).ToList(),
        Groups = termsAndGroups.OfType<ISearchGroup>().ToList() };

    [Fact]
    public void Search_FiltersOrdersPagesAndHighlights()
    {
        var service = _c.Service;
        // red matches a and c, and Year desc puts c first; the highlight wraps the match in strong
        // with class sfHighlight and keeps the title's case, so the first hit shows Red bike.
        var red = service.Search(new SearchQuery { IndexName = _c.Index, Text = "red", Take = 10, HighlightedFields = new[] { "Title" }, OrderBy = new[] { "Year desc" } });
        Assert.Equal(2, red.HitCount);
        Assert.Equal("ca", Ids(red));
        Assert.Equal("<strong class=\"sfHighlight\">Red</strong> bike", red.First().GetValue("HighLighterResult"));
        // Year greater than 2000 removes a, from 1995.
        Assert.Equal("c", Ids(Find("red", Filter(And, "Year", 2000, Gt))));
        Assert.Equal("ac", Ids(Find("red", orderBy: "Year")));
        // car matches a and b; HitCount counts all matches while Skip 1 and Take 1 leave only b in
        // the page.
        var page = service.Search(new SearchQuery { IndexName = _c.Index, Text = "car", OrderBy = new[] { "Year" }, Skip = 1, Take = 1 });
        Assert.Equal(2, page.HitCount);
        Assert.Equal("b", Ids(page));
        // An unknown scoring profile is dropped and the search repeated.
        Assert.Equal(2, Find("red", options: new SearchOptions(SearchType.Standard) { ScoringSettings = new SearchScoring { ScoringSetting = "nope" } }).HitCount);
        Assert.False(service.IndexExists(NewName()));
        Assert.True(service.IndexExists(_c.Index));
        // A query naming no index fails at the service; the policy ignores that, so no results.
        var none = service.Search(new SearchQuery { Text = "red", Take = 10 });
        Assert.Equal((0, ""), (none.HitCount, Ids(none)));
    }

    [Fact]
    public void RemoveDocumentsScoringRenameAndDelete()
    {
        var service = _c.Service;
        var index = NewName();
        // A separate index, so removing, renaming and deleting leave the shared catalog untouched.
        service.CreateIndex(index, new[] { new FieldDefinition { Name = "IdentityField" }, new FieldDefinition { Name = "Title" } });
        // Documents a, b and c titled Item a, Item b and Item c.
        service.UpdateIndex(index, "abc".Select(x => Doc("IdentityField", x.ToString(), "Title", "Item " + x)));
        service.RemoveDocuments(index, new[] { Doc("IdentityField", "a") });
        // The field is named Id, not the key IdentityField, yet b is removed, so only the value
        // decides which document goes.
        service.RemoveDocument(index, new Field { Name = "Id", Value = "b" });
        Assert.Equal("c", Ids(service.Search(new SearchQuery { IndexName = index, Text = "item", Take = 10 })));

        var scoring = (IHasScoringSettings)service;
        // A new index has one profile named after it with -scoring-profile appended; adding the
        // catalog's profiles keeps its own first and appends the other.
        Assert.Equal(new[] { index + "-scoring-profile" }, scoring.GetScoringSettings(index).Keys);
        scoring.AddScoringProfilesToIndex(index, scoring.GetScoringSettings(_c.Index));
        Assert.Equal(new[] { index + "-scoring-profile", _c.Index + "-scoring-profile" }, scoring.GetScoringSettings(index).Keys);

        var alias = NewName();
        // After renaming to alias and deleting alias, the old name no longer exists either.
        service.RenameIndex(index, alias);
        service.DeleteIndex(alias);
        Assert.False(service.IndexExists(index));
    }

    [Fact]
    public void TestConnectivity_TrueWithTheKey_FalseWithAWrongOne()
    {
        Assert.True(((ISearchServiceConnectivity)Host.Start().Get<ISearchService>()).TestConnectivity());
        // The host's configuration with a wrong key, in an application domain of its own.
        var here = AppDomain.CurrentDomain.SetupInformation;
        // A temporary copy of this domain's configuration file with the key value replaced; the
        // new domain reads it when Host starts there.
        var config = Path.GetTempFileName();
        File.WriteAllText(config, File.ReadAllText(here.ConfigurationFile).Replace("test-admin-key", "wrong-key"));
        var domain = AppDomain.CreateDomain("wrong-key", null, new AppDomainSetup { ApplicationBase = here.ApplicationBase, ConfigurationFile = config });
        try
        {
            // DoCallBack takes a void delegate, so the result comes back through the other
            // domain's data slot.
            domain.DoCallBack(TestConnectivityHere);
            Assert.Equal(false, domain.GetData("connected"));
        }
        finally
        {
            // Not unloaded: unloading a domain under Mono 6.8 can crash the runtime later.
            File.Delete(config);
        }
    }

    /// <summary>
    /// Runs in whichever domain calls it, so the Host started here reads that domain's
    /// configuration.
    /// </summary>
    static void TestConnectivityHere() =>
        AppDomain.CurrentDomain.SetData("connected", ((ISearchServiceConnectivity)Host.Start().Get<ISearchService>()).TestConnectivity());

    [Fact]
    public void WithinDistanceOrderedByDistance_AndAutocomplete()
    {
        var search = (IExtendedSearchService)_c.Service;
        var utrecht = new LatLng { Lat = 52.09, Lng = 5.12 };
        var filter = new SearchFilter();
        // Distances from the point are about 0 for c, 35 km for a, 48 km for b and over 400 km for
        // d, so a radius of 100 drops d and sorting by distance gives c, a, b.
        search.AddGeolocationClause(filter, utrecht, "Location_AddrLatLng", 100, LtEq);
        Assert.Equal("cab", Ids(Find(filter: filter, orderBy: search.GetGeolocationSortTerm(utrecht, "Location_AddrLatLng"))));

        // The last word is completed from indexed text: spor gives sports from a's content; over
        // Title and Summary with up to five suggestions, bik gives bike and bikes.
        Assert.Equal(new[] { "sports" }, search.Autocomplete("spor", _c.Index));
        Assert.Equal(new[] { "bike", "bikes" }, search.Autocomplete("bik", _c.Index, 5, new[] { "Title", "Summary" }));
    }

    public enum Kind { Car, Bike, Boat }

    public class Vehicle
    {
        /// <summary>
        /// Properties map to search fields by attribute; Year is mapped twice to test an int? and a
        /// string target, and Missing is a field the index does not have.
        /// </summary>
        [SearchField("IdentityField")] public string Id { get; set; }
        [SearchField("Kind")] public Kind Kind { get; set; }
        [SearchField("Year")] public int? Year { get; set; }
        [SearchField("Price_Int")] public long Price { get; set; }
        [SearchField("Rating_Double")] public decimal Rating { get; set; } = 9;
        [SearchField("Missing")] public string Note { get; set; } = "note";
        [SearchField("Year")] public string YearText { get; set; }
    }

    [Fact]
    public void QueryBuilderFilterHelperModelsAndDocumentValues()
    {
        var kernel = Host.Start();
        // The builder's query for red boat over Title is narrowed to Kind car or bike; GetFilter
        // returns a filter inside the query, so the added Year greater than 2000 clause removes a,
        // d already fails on Kind, and only c is left.
        var query = kernel.Get<IQueryBuilderFactory>().CreateQueryBuilder().BuildQuery("red boat", new[] { "Title" });
        query.IndexName = _c.Index;
        query.Take = 10;
        query.Filter = Filter(Or, "Kind", "car", Eq, "Kind", "bike", Eq);
        var and = kernel.Get<ISearchQueryHelper>().GetFilter(query);
        and.AddClause(new SearchFilterClause("Year", 2000, Gt));
        var model = kernel.Get<ISearchModelLoader>().SelectModels<Vehicle>(_c.Service.Search(query)).Single();
        // Kind text bike becomes Kind.Bike, price 20 widens to 20L, Rating keeps its default 9
        // because c has no rating, Note ends as null, and Year fills both the int? and the string
        // property.
        Assert.Equal(("c", Kind.Bike, 2010, 20L, 9m, (string)null, "2010"), (model.Id, model.Kind, model.Year, model.Price, model.Rating, model.Note, model.YearText));
        // LoadModel fills an existing model from a document, converting the text 1999 into the int
        // Year too.
        kernel.Get<ISearchModelLoader>().LoadModel(model, Doc("IdentityField", "x", "Year", "1999"));
        Assert.Equal((1999, "1999"), (model.Year, model.YearText));
        // a's double rating 4.5 arrives as the decimal 4.5m.
        model = kernel.Get<ISearchModelLoader>().SelectModels<Vehicle>(Find("fast")).Single();
        Assert.Equal((4.5m, (int?)1995), (model.Rating, model.Year));

        var a = Find("fast").Single();
        Assert.Equal(new[] { TagId }, a.GetGuidsFromStringArray("Tags_SArr"));
        var c = Find("bike").Single();
        Assert.Empty(c.GetGuidsFromStringArray("Tags_SArr"));
        // The date is read back as the stored UTC time; c has none and gives null.
        Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), a.GetDateTime("Published_DT"));
        Assert.Null(c.GetDateTime("Published_DT"));
    }

    [Fact]
    public void Filters_QuoteStringsFormatValuesAndNestGroups()
    {
        // The apostrophe inside the quoted string must be escaped for the filter to parse and
        // match d.
        Assert.Equal("d", Filtered(And, "Title", "O'Neil boat", Eq));
        Assert.Equal("b", Filtered(And, "Active_Bool", true, Neq));
        Assert.Equal("b", Filtered(And, "Published_DT", new DateTime(2021, 1, 1), GtEq));
        // HasAll on a string array: only b's tags contain y.
        Assert.Equal("b", Filtered(And, "Tags_SArr", "y", HasAll));
        // Both bounds are inclusive, so 2005 and 2010 give b and c.
        Assert.Equal("bc", Filtered(And, "Year", 2005, GtEq, "Year", 2010, LtEq));
        // A decimal and a double are both written as numbers: a's 4.5 is above 4.25 and d's 1.5
        // below 1.75.
        Assert.Equal("ad", Filtered(Or, "Rating_Double", 4.25m, Gt, "Rating_Double", 1.75, Lt));
        var nested = Filter(Or, "Kind", "bike", Eq);
        // Kind bike, or Kind car with Year above 2000, gives b and c.
        nested.AddFilter(Filter(And, "Kind", "car", Eq, "Year", 2000, Gt));
        Assert.Equal("bc", Ids(Find(filter: nested, orderBy: "Year")));
        // A filter with no clauses, only child filters, joins the children with its operator, so
        // boat adds d to b and c.
        var onlyGroups = new SearchFilter { Operator = Or };
        onlyGroups.AddFilter(Filter(And, "Kind", "boat", Eq));
        onlyGroups.AddFilter(nested);
        Assert.Equal("bcd", Ids(Find(filter: onlyGroups, orderBy: "Year")));
    }

    [Fact]
    public void CommaCulture_DoublesAndPointsStillReadByTheService()
    {
        var culture = Thread.CurrentThread.CurrentCulture;
        // Under de-DE 4.25 is written 4,25; the same filter and geo results as in the invariant
        // tests show numbers reach the service independent of culture, and the culture is restored
        // in finally.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal("ad", Filtered(Or, "Rating_Double", 4.25, Gt, "Rating_Double", 1.75, Lt));
            var search = (IExtendedSearchService)_c.Service;
            var utrecht = new LatLng { Lat = 52.09, Lng = 5.12 };
            var filter = new SearchFilter();
            search.AddGeolocationClause(filter, utrecht, "Location_AddrLatLng", 100, LtEq);
            Assert.Equal("cab", Ids(Find(filter: filter, orderBy: search.GetGeolocationSortTerm(utrecht, "Location_AddrLatLng"))));
        }
        finally { Thread.CurrentThread.CurrentCulture = culture; }
    }

    [Fact]
    public void Expressions_PrefixOrExactWordsAndGroups()
    {
        // A bare term matches as a prefix, so bik finds c's bike, while exact matching needs whole
        // words and finds nothing.
        Assert.Equal("c", Ids(Find(group: Group(Or, "bik"))));
        Assert.Equal("", Ids(Find(group: Group(Or, "bik"), exact: true)));
        // A two-word term finds only a, which has both red and car.
        Assert.Equal("a", Ids(Find(group: Group(Or, "red car"))));
        // light and (blu or bike): only c has light and bike.
        Assert.Equal("c", Ids(Find(group: Group(And, "light", Group(Or, "blu", "bike")))));
        // The empty child group is ignored instead of emptying the result: gre finds d's green and
        // lig finds c's light.
        Assert.Equal("cd", Ids(Find(group: Group(Or, "gre", "lig", Group(And)), orderBy: "Year")));
        // An empty group next to text leaves the search to the text alone.
        Assert.Equal("d", Ids(Find("boat", group: Group(And))));
        var lucene = new SearchOptions(SearchType.Lucene);
        // With Lucene syntax terms also match inside words: ike and igh are both in c, in bike and
        // light.
        Assert.Equal("c", Ids(Find(group: Group(And, "ike", "igh"), options: lucene)));
        Assert.Equal("bc", Ids(Find(group: Group(And, Group(Or, "blue", "bike")), options: lucene, orderBy: "Year")));
        // por is inside a's sports and ity inside c's city.
        Assert.Equal("ac", Ids(Find(group: Group(Or, "por", "ity"), options: lucene, orderBy: "Year")));
    }

    [Fact]
    public void Facets_CountsIntervalsAndValueRanges()
    {
        // Kind counts each value; Year uses intervals of 10 keyed by the lower bound, putting 1995
        // in 1990, 2005 in 2000, and 2010 and 2015 in 2010; the custom range 2,5 to 4 is read as
        // 2.5 to 4 and splits ratings into below, inside and above, one each from d, b and a;
        // dates count each distinct value.
        var facets = Find(options: new SearchOptions(SearchType.Standard) { Facets = new[]
        {
            new FacetField { FieldName = "Kind" },
            new FacetField { FieldName = "Year", FieldType = "NumberWhole", IntervalRange = "10" },
            new FacetField { FieldName = "Rating_Double", FieldType = "NumberDecimal", CustomIntervals = new[] { new CustomFacetRange { From = "2,5", To = "4" } } },
            new FacetField { FieldName = "Published_DT", FieldType = "DateAndTime" }
        } }).Facets;
        // Each facet is shown as key[from-to]=count, so value and interval facets show empty
        // bounds and the custom range shows empty keys.
        string Show(string field) => string.Join(" ", facets[field].Select(f => $"{f.FacetKey}[{f.From}-{f.To}]={f.Count}"));
        Assert.Equal("car[-]=2 bike[-]=1 boat[-]=1", Show("Kind"));
        Assert.Equal("1990[-]=1 2000[-]=1 2010[-]=2", Show("Year"));
        Assert.Equal("[-2.5]=1 [2.5-4]=1 [4-]=1", Show("Rating_Double"));
        Assert.Equal("2020-01-02T03:04:05.000Z[-]=1 2021-06-01T00:00:00.000Z[-]=1", Show("Published_DT"));
    }
}
