/*
 * Tests the search indexing pipes and the index installer against the Sitefinity services that
 * Host.Start wires up. Push builds a publishing point whose outbound pipe settings list the extra
 * fields, then runs one item through an inbound pipe and returns the wrapper it outputs. Check
 * then compares chosen properties of that wrapper. Each field name's suffix picks the reader that
 * fills it. The page pipe test runs in a separate AppDomain so that page URLs get a "/shop"
 * prefix. The installer tests count saves per point to show that only changed definitions are
 * written again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ninject;
using Telerik.Sitefinity.DynamicModules;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.GeoLocations.Model;
using Telerik.Sitefinity.Libraries.Model;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Modules.GenericContent;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.Publishing;
using Telerik.Sitefinity.Publishing.Web.Services;
using Telerik.Sitefinity.Publishing.Web.Services.Data;
using Telerik.Sitefinity.RelatedData;
using Telerik.Sitefinity.Services.Search;
using Telerik.Sitefinity.Services.Search.Publishing;
using Xunit;
using Zalrivel.Sitefinity.Utils.Search;
using Zalrivel.Sitefinity.Utils.Search.Interfaces;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Tests
{
    /// <summary>A site's index definition, found by the loader.</summary>
    public class NewsIndexDefinition : IIndexInstallerDefinition
    {
        /// <summary>
        /// The properties are settable so that tests can change a definition and install it again.
        /// </summary>
        public IList<string> AdditionalFields { get; set; } = new List<string> { "Tags_SArr" };
        public IList<string> ContentTypes { get; set; } = new List<string> { "News items" };
        public bool AllContentTypes { get; set; }
        public string Name { get; set; } = "news";
        public bool DoNotInstall { get; set; }
    }

    /// <summary>A base for definitions, which the loader passes over.</summary>
    public abstract class IndexDefinitionBase : NewsIndexDefinition { }

    public class IndexingTests
    {
        /// <summary>
        /// Lists one field for every reader suffix, plus "Other_Unknown", which no reader handles.
        /// </summary>
        private static readonly string[] AllFields =
        {
            "Location_AddrCity", "Location_AddrLatLng", "Location_AddrLat", "Location_AddrLng", "Location_AddrStreet",
            "Location_AddrState", "Location_AddrZip", "Price_Int", "Tags_SArr", "Related_RelatedItemId", "X_BaseTitle",
            "Open_Bool", "Kind_Choice", "Kinds_ChoiceList", "Start_DT", "Rating_Double", "Name_Glossary",
            "Photo_ImgUrl", "Photo_ImgAlt", "X_UrlName", "X_Url", "Other_Unknown"
        };

        /// <summary>Pushes the item through the pipe of a point whose outbound pipe lists the fields.</summary>
        private static WrapperObject Push(IPipe pipe, object item, params string[] fields)
        {
            // A publishing point with an inbound pipe setting at index 0 and an outbound one at
            // index 1. Both point back to the point so the inbound pipe can reach the outbound
            // settings.
            var point = new PublishingPoint();
            point.PipeSettings.Add(new PipeSettings { IsInbound = true, PublishingPoint = point });
            point.PipeSettings.Add(new PipeSettings { PublishingPoint = point });
            // Builds a JSON array of FieldName objects. For fields "A" and "B" this gives
            // [{"FieldName":"A"},{"FieldName":"B"}].
            point.PipeSettings[1].AdditionalData["SearchIndexAdditionalFields"] = "[" + string.Join(",", fields.Select(x => "{\"FieldName\":\"" + x + "\"}")) + "]";
            // The pipe is set up with the inbound settings and reads the field list from the
            // outbound sibling on the same point.
            pipe.Initialize(point.PipeSettings[0]);
            pipe.PushData(new List<PublishingSystemEventInfo> { new PublishingSystemEventInfo { Item = item } });
            // Output is read dynamically, and its first wrapper belongs to the single pushed item.
            return ((dynamic)pipe).Output[0];
        }

        [Fact]
        public void DynamicPipe_AddsConfiguredSpecialFields()
        {
            Host.Start();
            var manager = DynamicModuleManager.GetManager();
            var related = manager.CreateDataItem(typeof(DynamicContent));
            // The relation targets the published live copy, yet the expected Related_RelatedItemId
            // below is the Id of the item created first.
            var relatedLive = (DynamicContent)manager.Lifecycle.Publish(related);
            var item = manager.CreateDataItem(typeof(DynamicContent));
            item.UrlName = "corner-shop";
            // The padding shows that X_BaseTitle is trimmed while the pipe's own Title property
            // keeps it.
            item.SetValue("Title", " Corner Shop ");
            item.SetValue("Location", new Address { City = " Austin ", Street = "1 Main St ", StateCode = "TX", Zip = "78701", Latitude = 30.25, Longitude = -97.75 });
            item.SetValue("Price", 12);
            var tag = Guid.NewGuid();
            item.SetValue("Tags", new List<Guid> { tag });
            item.SetValue("Open", true);
            item.SetValue("Kind", new ChoiceOption("shop", "Shop"));
            item.SetValue("Kinds", new[] { new ChoiceOption("a"), new ChoiceOption("b") });
            item.SetValue("Start", new DateTime(2024, 5, 1));
            item.SetValue("Rating", 4.5);
            // Name_Glossary should become "Z": the first letter after trimming, in upper case.
            item.SetValue("Name", " zebra");
            item.SetValue("Photo", new List<IDataItem> { new Image { MediaUrl = "/images/shop.jpg", AlternativeText = "The shop" } });
            manager.SaveChanges();
            item.CreateRelation(relatedLive, "Related");

            var wrapper = Push(new ZalrivelDynamicContentInboundPipe(), item, AllFields);

            // String readers trim, as with " Austin " becoming "Austin". LatLng becomes JSON,
            // Kind_Choice takes the option's value "shop" rather than its label, and Photo fields
            // come from the first image.
            Check(wrapper, "Location_AddrCity", "Austin", "Location_AddrLatLng", "{\"Lat\":30.25,\"Lng\":-97.75}", "Location_AddrLat", 30.25,
                "Location_AddrLng", -97.75, "Location_AddrStreet", "1 Main St", "Location_AddrState", "TX", "Location_AddrZip", "78701",
                "Price_Int", 12, "Tags_SArr", new[] { tag.ToString() }, "Related_RelatedItemId", related.Id.ToString(),
                "X_BaseTitle", "Corner Shop", "Open_Bool", true, "Kind_Choice", "shop", "Kinds_ChoiceList", new[] { "a", "b" },
                "Start_DT", new DateTime(2024, 5, 1), "Rating_Double", 4.5, "Name_Glossary", "Z", "Photo_ImgUrl", "/images/shop.jpg",
                "Photo_ImgAlt", "The shop", "X_Url", "corner-shop",
                // The base pipe's own properties follow the mapped ones.
                "Id", item.Id.ToString(), "Title", " Corner Shop ");
            // Checked on its own through ToString, because the property value is compared as text
            // and not as the object Check would compare.
            Assert.Equal("corner-shop", wrapper.GetProperty("X_UrlName").ToString());
        }

        private static void Check(WrapperObject wrapper, params object[] namesAndValues)
        {
            var expected = new Dictionary<string, object>();
            // Reads the array as name and value pairs. A repeated name keeps its last value.
            for (var i = 0; i < namesAndValues.Length; i += 2) expected[(string)namesAndValues[i]] = namesAndValues[i + 1];
            Assert.Equal(expected, expected.Keys.ToDictionary(x => x, x => wrapper.GetProperty(x)));
        }

        [Fact]
        public void Readers_FallBackWhenTheFieldIsMissing()
        {
            var kernel = Host.Start();
            var empty = DynamicModuleManager.GetManager().CreateDataItem(typeof(DynamicContent));
            var wrapper = Push(new ZalrivelDynamicContentInboundPipe(), empty, AllFields);
            // With no value set, text fields fall back to "" and numbers, dates and coordinates to
            // null. Booleans fall back to false and lists to empty arrays.
            Check(wrapper, "Location_AddrCity", "", "Location_AddrLatLng", null, "Location_AddrLat", null, "Location_AddrStreet", "",
                "Location_AddrState", "", "Location_AddrZip", "", "Price_Int", null, "Tags_SArr", new string[0], "Related_RelatedItemId", "",
                "X_BaseTitle", "", "Open_Bool", false, "Kind_Choice", "", "Kinds_ChoiceList", new string[0], "Start_DT", null,
                "Rating_Double", null, "Name_Glossary", "", "Photo_ImgUrl", "", "Photo_ImgAlt", "", "X_UrlName", null, "X_Url", null);
            // A field with no matching reader is not added at all, not even as null.
            Assert.DoesNotContain("Other_Unknown", wrapper.PropertyNames);

            // A content item has no dynamic fields: the readers give their defaults, and its pipe
            // adds the base properties as well.
            var content = ContentManager.GetManager().CreateContent();
            content.Title = "Plain";
            var plain = Push(new ZalrivelContentInboundPipe(), content, "Kind_Choice", "Kinds_ChoiceList", "Related_RelatedItemId", "Price_Int", "Tags_SArr", "Location_AddrCity");
            Check(plain, "Kind_Choice", "", "Kinds_ChoiceList", new string[0], "Related_RelatedItemId", "", "Price_Int", null,
                "Tags_SArr", new string[0], "Location_AddrCity", "", "Title", "Plain");

            var loader = kernel.Get<IIndexSpecialFieldLoader>();
            // The loader's default for a LatLng field is the zero point as JSON, even though the
            // pipe gave null for a missing address.
            Assert.Equal("{\"Lat\":0.0,\"Lng\":0.0}", loader.GetDefault("Location_AddrLatLng"));
            Assert.Null(loader.GetDefault("Other_Unknown"));
        }

        /// <summary>Runs the page pipe in the domain of a site served under "/shop", as page urls need.</summary>
        [Fact]
        public void PagePipe_AddsParentPagesAndPageData()
        {
            // Not unloaded afterwards: unloading a domain under Mono 6.8 can crash the runtime later.
            var site = AppDomain.CreateDomain("site", null, AppDomain.CurrentDomain.SetupInformation);
            // Sets the site's virtual path in the new domain before any code runs there, so URLs
            // built inside it carry the "/shop" prefix.
            site.SetData(".appVPath", "/shop");
            // The callback is a static method, and errors come back as a string through domain
            // data, since an exception thrown in the other domain is not rethrown here.
            site.DoCallBack(PagePipeInSite);
            // The stored exception text becomes the assert message, so a failure in the other
            // domain shows its cause.
            Assert.True(site.GetData("failure") == null, (string)site.GetData("failure"));
        }

        private static void PagePipeInSite()
        {
            // Catches everything so that the result always reaches the test's domain.
            try { PagePipe(); }
            catch (Exception e) { AppDomain.CurrentDomain.SetData("failure", e.ToString()); }
        }

        private static void PagePipe()
        {
            // Statics are per AppDomain, so the kernel and page manager must be set up again
            // inside this domain.
            var kernel = Host.Start();
            var pages = PageManager.GetManager();
            var root = pages.CreatePage(null, Guid.Empty, "Home", "home");
            var services = pages.CreatePage(root, Guid.Empty, "Services", "services");
            var plumbing = pages.CreatePage(services, Guid.Empty, "Plumbing", "plumbing");
            plumbing.PageData.Description = "Pipes fixed";
            plumbing.PageData.HtmlTitle = "Plumbing | Acme";
            plumbing.PageData.Keywords = "pipes";
            pages.SaveChanges();
            var settings = kernel.Get<IZalrivelPagePipeSettingsProvider>();
            // Only "Services" is named as a parent page, so only pages beneath it should get its
            // Id.
            settings.Settings = new ZalrivelPagePipeSettings { ParentPages = new List<ZalrivelParentPage> { new ZalrivelParentPage { ParentId = services.Id } } };
            var wrapper = Push(new ZalrivelPageInboundPipe(), plumbing, "Page_UrlName", "Page_Url");
            Assert.Equal(services.Id.ToString(), wrapper.GetProperty("ParentId"));
            Assert.Equal(new[] { services.Id.ToString() }, wrapper.GetProperty("ParentPages_SArr"));
            Assert.Equal("Pipes fixed", wrapper.GetProperty("Description")?.ToString());
            Assert.Equal("Plumbing | Acme", wrapper.GetProperty("TitleforSearchEngines"));
            Assert.Equal("pipes", wrapper.GetProperty("Keywords")?.ToString());
            Assert.Equal("Plumbing", wrapper.GetProperty("Title")?.ToString());
            Assert.Equal("plumbing", wrapper.GetProperty("Page_UrlName")?.ToString());
            // The URL starts from "services" and leaves out the top "home" page, after the "/shop"
            // virtual path.
            Assert.Equal("/shop/services/plumbing", wrapper.GetProperty("Page_Url"));

            // The root page is not under "Services", so it gets no parent pages. Having no
            // HtmlTitle, it gives "" for TitleforSearchEngines.
            var other = Push(new ZalrivelPageInboundPipe(), root);
            Assert.Empty((string[])other.GetProperty("ParentPages_SArr"));
            Assert.Equal("", other.GetProperty("TitleforSearchEngines"));

            settings.Settings = null;
            // With no settings at all the pipe still adds ParentPages_SArr, as an empty array.
            Assert.Empty((string[])Push(new ZalrivelPageInboundPipe(), plumbing).GetProperty("ParentPages_SArr"));
        }

        private static PublishingPointDetailViewModel Point(IPublishingAdminService admin, string title)
        {
            // Returns null when no point has this title. SingleOrDefault throws if two points
            // share it.
            var id = admin.GetPublishingPoints("SearchPublishingProvider", "", 0, 9999, "").Items.SingleOrDefault(x => x.Title == title)?.Id;
            return id == null ? null : admin.GetPublishingPoint("SearchPublishingProvider", id.ToString(), false, null).Item;
        }

        private static string[] Active(PublishingPointDetailViewModel point)
        {
            // Gives the content names of the pipes that are switched on, leaving out inactive
            // ones.
            return point.InboundSettings.Where(x => x.IsActive).Select(x => x.ContentName).ToArray();
        }

        [Fact]
        public void IndexInstaller_InstallsDefinitionsOnce()
        {
            var kernel = Host.Start();
            var admin = kernel.Get<IPublishingAdminService>();
            var installer = kernel.Get<IIndexInstaller>();
            // Single holds only because the loader skips the abstract IndexDefinitionBase, which
            // also derives from NewsIndexDefinition.
            var news = kernel.Get<IIndexInstallerDefinitionLoader>().GetAllDefinitions().OfType<NewsIndexDefinition>().Single();
            var skipped = new NewsIndexDefinition { Name = "skipped-news", DoNotInstall = true };
            var all = new NewsIndexDefinition { Name = "all-news", AllContentTypes = true };

            // Installs a found definition, one marked DoNotInstall and one covering all content
            // types, all in one call.
            installer.Install(new IIndexInstallerDefinition[] { news, skipped, all });
            var point = Point(admin, "news");
            Assert.True(point.IsActive);
            Assert.Equal(new[] { "News items" }, Active(point));
            Assert.Equal("Tags_SArr", point.AdditionalFields);
            // SaveCount counts how often the admin service saved this point, so later installs can
            // show whether a save happened.
            Assert.Equal(1, PublishingAdminService.SaveCount(point.Id));
            Assert.Null(Point(admin, skipped.Name));
            // AllContentTypes switches on a pipe for every content type the admin service knows.
            Assert.Equal(PublishingAdminService.ContentTypes.Count, Active(Point(admin, all.Name)).Length);

            // An unchanged point keeps its index; a changed one drops it.
            var search = kernel.Get<ISearchService>();
            // Creates a real "news" index, so the test can see whether reinstalling drops it.
            search.CreateIndex("news", new IFieldDefinition[] { new FieldDefinition { Name = "IdentityField" }, new FieldDefinition { Name = "Title" } });
            // The definition is unchanged, so there is no second save and the index stays.
            installer.Install(new[] { news });
            Assert.Equal(1, PublishingAdminService.SaveCount(point.Id));
            Assert.True(search.IndexExists("news"));

            // Entries are trimmed and joined with commas, so " Price_Int " is stored as
            // "Price_Int". The change forces a save and drops the index so that it can be rebuilt.
            news.AdditionalFields = new List<string> { "Tags_SArr", " Price_Int " };
            installer.Install(new[] { news });
            Assert.Equal("Tags_SArr,Price_Int", Point(admin, "news").AdditionalFields);
            Assert.Equal(2, PublishingAdminService.SaveCount(point.Id));
            Assert.False(search.IndexExists("news"));
        }

        [Fact]
        public void IndexInstaller_SavesOnlyChangedPoints()
        {
            var kernel = Host.Start();
            var admin = kernel.Get<IPublishingAdminService>();
            var installer = kernel.Get<IIndexInstaller>();
            // A null field is kept as an empty entry, which gives "A_Int," once joined.
            var definition = new NewsIndexDefinition { Name = "changes-news", ContentTypes = new List<string> { "Events", "Blog posts" }, AdditionalFields = new List<string> { "A_Int", null } };
            installer.Install(new[] { definition });
            var id = Point(admin, definition.Name).Id;
            Assert.Equal(new[] { "Events", "Blog posts" }, Active(Point(admin, definition.Name)));
            Assert.Equal("A_Int,", Point(admin, definition.Name).AdditionalFields);

            // The same fields in another order count as a change.
            definition.AdditionalFields = new List<string> { null, "A_Int" };
            // The stored fields are compared as joined text, so ",A_Int" differs from "A_Int," and
            // is saved again.
            installer.Install(new[] { definition });
            Assert.Equal(2, PublishingAdminService.SaveCount(id));

            // No content types turn every pipe off, once.
            definition.ContentTypes = new List<string>();
            // An empty list switches every pipe off but leaves the point itself active. The second
            // identical install changes nothing, so the count reaches only 3.
            installer.Install(new[] { definition });
            installer.Install(new[] { definition });
            Assert.Empty(Active(Point(admin, definition.Name)));
            Assert.True(Point(admin, definition.Name).IsActive);
            Assert.Equal(3, PublishingAdminService.SaveCount(id));
        }
    }
}
