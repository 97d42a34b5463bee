/*
 * Integration tests that start the library's kernel with Host.Start, create data with the native
 * Sitefinity managers, save it, and then check that the wrappers and repositories resolved from
 * the kernel read the same data back. Each test builds its own kernel and fixtures, so no order
 * between tests is needed. The tests cover page lookups by URL and ancestry, flat and hierarchical
 * taxonomies, expanding recurring events into a date range, scheduling, versions, news, error
 * logging, and finding the user who started the edits a workflow shows.
 */
using System;
using System.Linq;
using Ninject;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.Modules.Events;
using Telerik.Sitefinity.Modules.News;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.Pages.Model;
using Telerik.Sitefinity.Scheduling;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Taxonomies;
using Telerik.Sitefinity.Taxonomies.Model;
using Telerik.Sitefinity.Versioning;
using Xunit;
using Zalrivel.Sitefinity.Utils.Events.Interfaces;
using Zalrivel.Sitefinity.Utils.Logging.Interfaces;
using Zalrivel.Sitefinity.Utils.Managers.Interfaces;
using Zalrivel.Sitefinity.Utils.News.Interfaces;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;
using Zalrivel.Sitefinity.Utils.Pages.Interfaces;
using Zalrivel.Sitefinity.Utils.Scheduling.Interfaces;
using Zalrivel.Sitefinity.Utils.Taxonomy;
using Zalrivel.Sitefinity.Utils.Taxonomy.Interfaces;
using Zalrivel.Sitefinity.Utils.Versioning.Interfaces;
using Zalrivel.Sitefinity.Utils.Workflow.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Tests;

/// <summary>
/// Flat-taxonomy repository that only names its taxonomy and leaves the work to the base class, so
/// it sees taxa of Tags alone; the second test checks this with a taxon of Colors.
/// </summary>
public class TagsRepository : FlatTaxonomyRepositoryBase
{
	/// <summary>
	/// The test resolves this class with k.Get, so Ninject supplies the factory and both helpers
	/// from the kernel's bindings.
	/// </summary>
	public TagsRepository(ISitefinityManagerFactory m, ITaxonomyUtils u, IStringHelper s) : base(m, u, s) { }
	public override string TaxonomyName => "Tags";
}

public class PagesEventsTests
{
	[Fact]
	public void PageTreeResolvesUrlsAndParents()
	{
		var k = Host.Start();
		AppDomain.CurrentDomain.SetData(".appVPath", "/"); // as a web host does
		var manager = PageManager.GetManager();
		// Tree home > about > team and home > contact, so team's default URL is the path
		// about/team under home's level.
		var home = manager.CreatePage(null, Guid.Empty, "Home", "home");
		var about = manager.CreatePage(home, Guid.Empty, "About", "about");
		var team = manager.CreatePage(about, Guid.Empty, "Team", "team");
		var contact = manager.CreatePage(home, Guid.Empty, "Contact", "contact");
		// One extra URL is app-relative with ~ and one is root-relative, yet FindByOtherUrls is
		// queried with the root-relative form for both, so ~/old-team has to match /old-team.
		team.Urls.Add(new PageUrlData { Url = "~/old-team" });
		contact.Urls.Add(new PageUrlData { Url = "/reach-us" });
		manager.SaveChanges();

		var pages = k.Get<IPageRepository>();
		// A trailing slash and letter case are both ignored; ~/contact/team finds nothing because
		// team's parent is about, not contact.
		Assert.Equal(team.Id, pages.FindByUrl("~/about/team/").Id);
		Assert.Equal(team.Id, pages.FindByUrl("~/About/Team/").Id);
		Assert.Null(pages.FindByUrl("~/contact/team"));
		// FindByUrlName returns a sequence and matches the URL name TEAM against team without
		// regard to case.
		Assert.Contains(pages.FindByUrlName("TEAM"), x => x.Id == team.Id);
		Assert.Equal(team.Id, pages.FindByOtherUrls("/old-team").Id);
		Assert.Equal(contact.Id, pages.FindByOtherUrls("/reach-us").Id);
		Assert.Equal(about.Id, pages.FindById(about.Id).Id);
		// The built URL drops the ~ and the trailing slash.
		Assert.Equal("/about/team", k.Get<IPageUrlHelper>().GetUrlFromPageNode(team));
		var parents = k.Get<IParentDetector>();
		// IsChild walks all ancestors, not only the direct parent: team's parent is about, whose
		// parent is home; an empty parent id throws ArgumentException.
		Assert.True(parents.IsChild(team, home.Id));
		Assert.False(parents.IsChild(contact, about.Id));
		Assert.Throws<ArgumentException>(() => parents.IsChild(team, Guid.Empty));
	}

	[Fact]
	public void TaxaBelongToTheirTaxonomyAndCategoriesGoWhenDeleted()
	{
		var k = Host.Start();
		var manager = TaxonomyManager.GetManager();
		// Two taxonomies exist before the repository is used: Tags, and Colors holding red, which
		// the Tags repository must never return.
		manager.CreateTaxonomy<FlatTaxonomy>().Name = "Tags";
		var red = manager.CreateTaxon<FlatTaxon>();
		red.Taxonomy = manager.CreateTaxonomy<FlatTaxonomy>();
		red.Taxonomy.Name = "Colors";
		manager.SaveChanges();

		var tags = k.Get<TagsRepository>();
		// The new taxon is not returned until SaveChanges; the title Hello World becomes name and
		// URL name hello-world while the title keeps its case and space.
		var taxon = tags.CreateTaxon("Hello World");
		Assert.Null(tags.GetTaxon(taxon.Id));
		tags.SaveChanges();
		var found = tags.GetTaxon(taxon.Id);
		Assert.Equal(new[] { "hello-world", "hello-world", "Hello World" }, new[] { found.Name, found.UrlName.Value, found.Title.Value });
		Assert.Contains(tags.GetAllTaxa(), x => x.Id == taxon.Id);
		Assert.Null(tags.GetTaxon(red.Id));

		// GetCategories finds the hierarchical taxonomy named Categories and gives null once it is
		// deleted and the deletion saved.
		var taxonomies = k.Get<ITaxonomyManagerWrapper>();
		var categories = taxonomies.CreateTaxonomy<HierarchicalTaxonomy>();
		categories.Name = "Categories";
		taxonomies.SaveChanges();
		Assert.Equal(categories.Id, taxonomies.GetCategories().Id);
		taxonomies.Delete(categories);
		taxonomies.SaveChanges();
		Assert.Null(taxonomies.GetCategories());
	}

	[Fact]
	public void WeeklyEventGivesOnlyTheOccurrencesInsideTheRange()
	{
		var k = Host.Start();
		var manager = EventsManager.GetManager();
		var weekly = manager.CreateEvent();
		weekly.IsRecurrent = true;
		// Four weekly occurrences of 90 minutes each starting at 10:00 UTC, falling on days 6, 13,
		// 20 and 27 of the month.
		weekly.RecurrenceExpression = "DTSTART:20240506T100000Z\r\nDTEND:20240506T113000Z\r\nRRULE:FREQ=WEEKLY;COUNT=4";
		var single = manager.CreateEvent();
		// The single event on day 15 lies inside the range, later starts after the range end, and
		// the empty expression gives a recurrent event that cannot be parsed; the expected days
		// show it adds nothing instead of throwing.
		single.EventStart = new DateTime(2024, 5, 15, 9, 0, 0, DateTimeKind.Utc);
		single.EventEnd = single.EventStart.AddHours(1);
		var later = manager.CreateEvent();
		later.EventStart = new DateTime(2024, 6, 3, 9, 0, 0, DateTimeKind.Utc);
		var unparsable = manager.CreateEvent();
		unparsable.IsRecurrent = true;
		unparsable.RecurrenceExpression = "";
		manager.SaveChanges();

		// Only this test's four events are kept, because GetEvents returns every stored event.
		var events = k.Get<IEventsManagerWrapper>().GetEvents().Where(x => new[] { weekly.Id, single.Id, later.Id, unparsable.Id }.Contains(x.Id)).ToList();
		var processor = k.Get<IRecurrenceProcessor>();
		// Range from day 10 to day 31: the day-6 occurrence falls before it, day 15 comes from the
		// single event, and the result is ordered by start as 13, 15, 20, 27.
		var result = processor.BuildEventsFromRecurrence(events, new DateTime(2024, 5, 10), new DateTime(2024, 5, 31));
		Assert.Equal(new[] { 13, 15, 20, 27 }, result.Select(x => x.EventStart.Day));
		// Each occurrence keeps the DTSTART to DTEND span, 10:00 to 11:30, as 90 minutes.
		Assert.Equal(TimeSpan.FromMinutes(90), result[0].EventEnd - result[0].EventStart);
		// The overload taking only the event list rejects a null list.
		Assert.Throws<ArgumentNullException>(() => processor.BuildEventsFromRecurrence(null));

		Assert.True(k.Get<IRecurrenceRuleBuilderWrapper>().TryParseRecurrenceExpression(weekly.RecurrenceExpression, out _));
		// GetTemp gives an item whose OriginalContentId is the event's id.
		Assert.Equal(weekly.Id, k.Get<IEventsManagerWrapper>().GetTemp(weekly).OriginalContentId);
	}

	[Fact]
	public void SchedulingVersionsNewsAndLogWorkThroughTheKernel()
	{
		var k = Host.Start();
		var scheduling = k.Get<ISchedulingManagerWrapper>();
		var at = new DateTime(2001, 2, 3);
		// The task is saved before RescheduleNextRun, which then sets SchedulingManager.NextRun to
		// the task's execute time.
		scheduling.AddTask(new ScheduledTask { Key = "nightly", ExecuteTime = at });
		scheduling.SaveChanges();
		scheduling.RescheduleNextRun();
		Assert.Equal(at, SchedulingManager.NextRun);

		var item = Guid.NewGuid();
		var versions = VersionManager.GetManager();
		// One version of a fresh item id, so the history holds exactly one entry.
		versions.AddVersion(item, Guid.NewGuid(), true);
		versions.SaveChanges();
		Assert.Single(k.Get<IVersionManagerWrapper>().GetItemVersionHistory(item));

		var news = NewsManager.GetManager();
		var story = news.CreateNewsItem();
		news.SaveChanges();
		Assert.Equal(story.Id, k.Get<INewsManagerWrapper>().GetTemp(story).OriginalContentId);

		// The unique message lets the assertion pick this entry out of ErrorLog, which other log
		// calls may also fill.
		var error = new InvalidOperationException("logged " + Guid.NewGuid());
		k.Get<ILogger>().LogException(error);
		Assert.Contains(Log.Read("ErrorLog"), x => x.Contains(error.Message));
	}

	[Fact]
	public void WorkflowEditorStartedTheEditsSinceThePreviousPublish()
	{
		var k = Host.Start();
		var users = UserManager.GetManager();
		var ann = users.CreateUser("ann@workflow.test").Id;
		var bob = users.CreateUser("bob@workflow.test").Id;
		var cy = users.CreateUser("cy@workflow.test").Id;
		users.SaveChanges();
		var finder = k.Get<IWorkflowEditorFinder>();
		var item = Guid.NewGuid();
		var versions = VersionManager.GetManager();
		// Each call adds a version by the given user, published or not, saves it, and returns who
		// the finder now names as editor.
		Func<Guid, bool, Guid> edit = (user, published) =>
		{
			versions.AddVersion(item, user, published);
			versions.SaveChanges();
			return finder.GetWorkflowEditor(item).Id;
		};
		// With no versions the result is null; afterwards the editor is the author of the first
		// version after the publish before the latest one: ann, bob and cy's publish give ann,
		// then bob's draft and cy's publish give bob, and ann's direct publish right after a
		// publish gives ann.
		Assert.Null(finder.GetWorkflowEditor(item));
		Assert.Equal(ann, edit(ann, false));
		Assert.Equal(ann, edit(bob, false));
		Assert.Equal(ann, edit(cy, true));
		Assert.Equal(bob, edit(bob, false));
		Assert.Equal(bob, edit(cy, true));
		Assert.Equal(ann, edit(ann, true));
	}
}
