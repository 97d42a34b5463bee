/*
 * Tests that take the library's services from the kernel Host.Start() returns and check them
 * against Sitefinity managers. The cases cover publishing a dynamic item and tracing its live copy
 * back to the master, and the refusals of the manager wrapper. They also cover no-security scopes,
 * the manager factory's handling of provider and transaction names, content links, relations,
 * child items, page-link parsing and content lookup. Every test begins with Host.Start() and
 * reaches the services only through that kernel.
 */
using System;
using System.Linq;
using Ninject;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.Data.ContentLinks;
using Telerik.Sitefinity.DynamicModules;
using Telerik.Sitefinity.DynamicModules.Builder;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.DynamicTypes.Model.Cars;
using Telerik.Sitefinity.Libraries.Model;
using Telerik.Sitefinity.Modules.GenericContent;
using Telerik.Sitefinity.Modules.Libraries;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.Security;
using Xunit;
using Zalrivel.Sitefinity.Utils.Data;
using Zalrivel.Sitefinity.Utils.Data.Entities;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;
using Zalrivel.Sitefinity.Utils.Managers.Interfaces;
using Zalrivel.Sitefinity.Utils.SitefinityContent.Interfaces;

namespace Telerik.Sitefinity.DynamicTypes.Model.Cars
{
	/// <summary>
	/// Car and Wheel are two dynamic content types in the Cars model namespace. Only Car is
	/// activated, under the "Cars" module, and Wheel serves as a second type for child items and
	/// relations.
	/// </summary>
	public class Car : DynamicContent { }
	public class Wheel : DynamicContent { }
}

namespace Zalrivel.Sitefinity.Utils.Tests
{
	/// <summary>
	/// LoadFields does nothing here. The first test shows that Build still fills Id, MasterId and
	/// Title, so those come from EntityFactory itself.
	/// </summary>
	public class CarFactory : EntityFactory<Entity>
	{
		protected override void LoadFields(Entity entity, DynamicContent content) { }
	}

	public class ContentTests
	{
		[Fact]
		public void PublishedItemsLiveCopyLeadsBackToItsMaster()
		{
			var k = Host.Start();
			ModuleBuilderManager.ActivateType(typeof(Car), "Cars");
			// After Car is activated, the factory's default manager for it uses a provider other
			// than DynamicModuleManager's default. Wheel, which was never activated, still reads
			// the default provider name.
			var manager = k.Get<ISitefinityManagerFactory>().GetDefaultDynamicModuleManager(typeof(Car));
			var defaultProvider = DynamicModuleManager.GetManager().ProviderName;
			Assert.NotEqual(defaultProvider, manager.ProviderName);
			Assert.Equal(defaultProvider, k.Get<IDefaultDynamicModuleProviderNameReader>().GetDefaultProviderName(typeof(Wheel)));
			var car = manager.CreateDataItem(typeof(Car));
			car.SetValue("Title", "Red car");
			manager.SaveChanges();
			var utils = k.Get<IDynamicModuleUtils>();
			// Publish only takes effect once SaveChanges runs, and after that the item's workflow
			// state reads "Published".
			utils.Publish(manager, car);
			manager.SaveChanges();
			Assert.Equal("Published", car.ApprovalWorkflowState);
			// The live and master lookups go through a new manager for the same provider. They
			// must therefore find the items from what was saved, not from objects held by the
			// first manager.
			var fresh = DynamicModuleManager.GetManager(manager.ProviderName);
			var live = Assert.IsType<Car>(utils.GetDataItemLive(fresh, typeof(Car), car.Id));
			Assert.Equal(car.Id, utils.GetDataItemMaster(fresh, typeof(Car), live.Id, checkPublished: true).Id);
			var entity = new CarFactory().Build(live);
			// For a live item, the entity's Id is the live copy's id, while MasterId is the id of
			// the item that was published.
			Assert.Equal(new object[] { live.Id, car.Id, "Red car" }, new object[] { entity.Id, entity.MasterId, entity.Title });
		}

		[Fact]
		public void ManagerWrapperRefusesMissingOrUnpublishedItems()
		{
			var wrapper = Host.Start().Get<IDynamicModuleManagerWrapper>();
			var draft = wrapper.CreateWrappedDataItem(typeof(Car));
			wrapper.SaveChanges();
			// A saved draft that was never published has no live copy. Asking for its master with
			// checkPublished, or for its live copy, throws ArgumentNullException, and so does
			// asking for an id that does not exist.
			Assert.Throws<ArgumentNullException>(() => wrapper.GetDataItemMaster(typeof(Car), draft.Id, checkPublished: true));
			Assert.Throws<ArgumentNullException>(() => wrapper.GetDataItemLive(typeof(Car), draft.Id));
			Assert.Throws<ArgumentNullException>(() => wrapper.GetWrappedDataItem(typeof(Car), Guid.NewGuid()));
			// A second wrapper over the default manager publishes the draft. The first wrapper
			// then finds a live copy whose OriginalContentId is the draft's id.
			var other = new DynamicModuleManagerWrapper(DynamicModuleManager.GetManager());
			other.Publish(other.GetWrappedDataItem(typeof(Car), draft.Id));
			other.SaveChanges();
			Assert.Equal(draft.Id, wrapper.GetDataItemLive(typeof(Car), draft.Id).OriginalContentId);
		}

		[Fact]
		public void NoSecurityScopeAndManagerFactoryReachTheProviders()
		{
			var k = Host.Start();
			var scopes = k.Get<INoSecurityScopeFactory>();
			Func<DataProviderBase>[] providers =
			{
				() => UserManager.GetManager().Provider, () => DynamicModuleManager.GetManager().Provider,
				() => RoleManager.GetManager().Provider, () => RoleManager.GetManager("AppRoles").Provider,
				() => PageManager.GetManager().Provider, () => UserProfileManager.GetManager().Provider,
				() => LibrariesManager.GetManager().Provider
			};
			// Inside the scope every listed provider suppresses security checks, including the
			// "AppRoles" role provider; once the scope is disposed, none does.
			using (scopes.GetNoSecurityScope()) Assert.All(providers, p => Assert.True(p().SuppressSecurityChecks));
			Assert.All(providers, p => Assert.False(p().SuppressSecurityChecks));
			Func<bool> scoped = () => DynamicModuleManager.GetManager("scoped").Provider.SuppressSecurityChecks;
			// A scope opened for one manager affects only that manager's provider, "scoped". The
			// default dynamic module provider keeps its checks.
			using (scopes.GetNoSecurityScope(DynamicModuleManager.GetManager("scoped"))) Assert.True(scoped() && !providers[1]().SuppressSecurityChecks);
			Assert.False(scoped());

			var f = k.Get<ISitefinityManagerFactory>();
			// The array is typed dynamic so a single assertion can read ProviderName and
			// TransactionName from managers of eight different types.
			dynamic[] managers =
			{
				f.GetManager<ContentLinksManager>("p", "t"), f.GetManager<LibrariesManager>("p", "t"),
				f.GetManager<Telerik.Sitefinity.Taxonomies.TaxonomyManager>("p", "t"), f.GetManager<UserManager>("p", "t"),
				f.GetManager<Telerik.Sitefinity.Versioning.VersionManager>("p", "t"), f.GetManager<UserProfileManager>("p", "t"),
				f.GetManager<DynamicModuleManager>("p", "t"), f.GetManager<RoleManager>("p", "t")
			};
			Assert.All(managers, m => Assert.Equal("p t", m.ProviderName + " " + m.TransactionName));
		}

		[Fact]
		public void LinksRelationsAndPageUrlsResolve()
		{
			var k = Host.Start();
			var cars = DynamicModuleManager.GetManager();
			var car = new DynamicContentWrapper(cars.CreateDataItem(typeof(Car)));
			var wheel = new DynamicContentWrapper(cars.CreateDataItem(typeof(Wheel)));
			cars.SaveChanges();
			var gallery = LibrariesManager.GetManager("Gallery");
			var gone = gallery.CreateImage();
			var photo = gallery.CreateImage();
			gallery.SaveChanges();
			var links = ContentLinksManager.GetManager();
			// The first link is marked as pointing to a deleted child. GetRelatedImage returns the
			// other image, so deleted links are skipped, and it gives null for a field with no
			// links.
			links.CreateContentLink("Photo", car.DynamicContentItem, gone, "Gallery").IsChildDeleted = true;
			links.CreateContentLink("Photo", car.DynamicContentItem, photo, "Gallery");
			links.SaveChanges();
			var loader = ContentLinkLoader.GetInstance();
			Assert.Equal(photo.Id, loader.GetRelatedImage(car.Id, typeof(Car), "Photo").Id);
			Assert.Null(loader.GetRelatedImage(car.Id, typeof(Car), "Logo"));
			var wrapper = k.Get<IContentLinksManagerWrapper>();
			// The reverse lookup gives the master ids of Car items whose "Photo" field links to
			// the given image.
			Assert.Equal(new[] { car.Id }, wrapper.FindRecordMasterIdsWithRelatedItemMasterId(typeof(Car), "Photo", photo.Id));
			Assert.Equal(photo.Id, car.GetRelatedItems<Image>("Photo").Single().Id);
			car.AddChildItem(wheel);
			Assert.Equal(wheel.Id, car.GetChildItems(typeof(Wheel)).Single().Id);
			car.CreateRelation(wheel, "Spare");
			Assert.Equal(wheel.Id, car.GetRelatedItems("Spare").Single().Id);
			// DeleteRelations removes every relation under "Spare", leaving the field empty.
			car.DeleteRelations("Spare");
			Assert.Empty(car.GetRelatedItems("Spare"));

			var pages = PageManager.GetManager();
			// A "links-page" page is created under a root page.
			var page = pages.CreatePage(pages.CreatePage(null, Guid.Empty, "Root", "root"), Guid.Empty, "Links", "links-page");
			pages.SaveChanges();
			var unknown = "[PageNode]" + Guid.NewGuid();
			var html = $"<a href=\"[Telerik.Sitefinity.Pages.Model.PageNode|OpenAccessDataProvider]{page.Id}\"></a>{unknown}";
			// A link naming the page node type, its provider and the page id becomes
			// "/links-page", so the root page's url name is not part of it. A bare "[PageNode]"
			// token followed by an unknown id is left unchanged.
			Assert.Equal($"<a href=\"/links-page\"></a>{unknown}", k.Get<IDynamicLinksParserWrapper>().Apply(html));
			var content = ContentManager.GetManager();
			var block = content.CreateContent();
			content.SaveChanges();
			Assert.Equal(block.Id, k.Get<IContentManagerWrapper>().GetContent(block.Id).Id);
		}
	}
}
