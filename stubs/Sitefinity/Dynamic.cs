// Stand-in for the host CMS (Telerik.Sitefinity): dynamic modules, related data and content
// links, kept in memory. Written from the library's callers; not the real product.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.Data.ContentLinks;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Lifecycle;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Model.ContentLinks;

namespace Telerik.Sitefinity.DynamicModules.Model
{
    public class ChoiceOption
    {
        public ChoiceOption() { }
        public ChoiceOption(string persistedValue, string text = null)
        {
            PersistedValue = persistedValue;
            Text = text ?? persistedValue;
        }
        public string PersistedValue { get; set; }
        public string Text { get; set; }
        public override string ToString() => Text;
    }

    /// <summary>An item of a dynamic module type, its fields kept by name.</summary>
    public class DynamicContent : IDynamicFieldsContainer, ILifecycleDataItem, IHasUrlName, ILocatable
    {
        private Dictionary<string, object> _values = new Dictionary<string, object>();
        private List<DynamicContent> _children = new List<DynamicContent>();

        public DynamicContent() { }

        public Guid Id { get; set; } = Guid.NewGuid();
        public Guid OriginalContentId { get; set; }
        public ContentLifecycleStatus Status { get; set; } = ContentLifecycleStatus.Master;
        public bool Visible { get; set; }
        public DateTime PublicationDate { get; set; }
        public Lstring UrlName { get; set; }
        public string ApplicationName { get; set; } = "/";
        public Guid SystemParentId { get; set; }
        /// <summary>The module type of the item; for a subclass, its own type.</summary>
        public Type DynamicType { get; set; }
        public string ApprovalWorkflowState { get; private set; }

        public TValue GetValue<TValue>(string fieldName)
        {
            if (!_values.TryGetValue(fieldName, out var value)) return default(TValue);
            // Text fields are localizable: they read as string or Lstring alike.
            if (value is string text && typeof(TValue) == typeof(Lstring)) return (TValue)(object)new Lstring(text);
            if (value is Lstring lstring && typeof(TValue) == typeof(string)) return (TValue)(object)lstring.Value;
            return (TValue)value;
        }

        public void SetValue(string fieldName, object value)
        {
            _values[fieldName] = value;
        }

        /// <summary>
        /// The applicationName and culture arguments are ignored here, and the state is one plain
        /// string. In Sitefinity, ApprovalWorkflowState is a localizable Lstring, and the status is
        /// set for the given culture.
        /// </summary>
        public void SetWorkflowStatus(string applicationName, string status, CultureInfo culture = null)
        {
            ApprovalWorkflowState = status;
        }

        public void AddChildItem(DynamicContent child)
        {
            child.SystemParentId = Id;
            _children.Add(child);
        }

        public IQueryable<DynamicContent> GetChildItems(Type dynamicContentType)
        {
            return _children.Where(x => x.DynamicType == dynamicContentType).AsQueryable();
        }

        public ILifecycleDataItem CopyAs(ContentLifecycleStatus status)
        {
            var copy = (DynamicContent)MemberwiseClone();
            copy._values = new Dictionary<string, object>(_values);
            copy._children = new List<DynamicContent>(_children);
            copy.Id = Guid.NewGuid();
            copy.Status = status;
            copy.OriginalContentId = Id;
            return copy;
        }
    }
}

namespace Telerik.Sitefinity.DynamicModules
{
    public class DynamicModuleDataProvider : DataProviderBase
    {
    }

    public class DynamicModuleManager : ManagerBase<DynamicModuleDataProvider>
    {
        private DynamicModuleManager(string providerName, string transactionName) : base(providerName, transactionName)
        {
            Lifecycle = new LifecycleDecorator(Work);
        }

        protected override string DefaultProviderName => "OpenAccessProvider";

        public static DynamicModuleManager GetManager() => new DynamicModuleManager(null, null);
        public static DynamicModuleManager GetManager(string providerName) => new DynamicModuleManager(providerName, null);
        public static DynamicModuleManager GetManager(string providerName, string transactionName) => new DynamicModuleManager(providerName, transactionName);

        /// <summary>The provider of a module: "dynamicProvider" followed by the module name, or the
        /// default provider for no module.</summary>
        public static string GetDefaultProviderName(string moduleName)
        {
            return string.IsNullOrEmpty(moduleName) ? "OpenAccessProvider" : "dynamicProvider" + moduleName.Replace(" ", "");
        }

        public ILifecycleDecorator Lifecycle { get; }

        public DynamicContent CreateDataItem(Type dynamicContentType)
        {
            // A type that is not a concrete DynamicContent subclass still gives a plain
            // DynamicContent here, tagged with that type through DynamicType. In Sitefinity,
            // module types are generated classes deriving from DynamicContent, and the manager
            // creates an instance of that generated type.
            var item = typeof(DynamicContent).IsAssignableFrom(dynamicContentType) && !dynamicContentType.IsAbstract
                ? (DynamicContent)Activator.CreateInstance(dynamicContentType)
                : new DynamicContent();
            item.DynamicType = dynamicContentType;
            item.ApplicationName = Provider.ApplicationName;
            return Work.Add(item);
        }

        /// <summary>The item with the id, or null (the library's wrapper relies on a null here).</summary>
        public DynamicContent GetDataItem(Type dynamicContentType, Guid id)
        {
            // Sitefinity's DynamicModuleManager throws ItemNotFoundException when no item has the
            // id. This stub instead returns null from FirstOrDefault.
            return GetDataItems(dynamicContentType).FirstOrDefault(x => x.Id == id);
        }

        public IQueryable<DynamicContent> GetDataItems(Type dynamicContentType)
        {
            return Work.Query<DynamicContent>().Where(x => x.DynamicType == dynamicContentType);
        }

        public void DeleteDataItem(DynamicContent item)
        {
            Work.Delete(item);
        }
    }
}

namespace Telerik.Sitefinity.DynamicModules.Builder
{
    public class ModuleType
    {
        public string FullTypeName { get; set; }
        public string ModuleName { get; set; }
    }

    public static class ModuleBuilderManager
    {
        private static readonly List<ModuleType> ActiveTypes = new List<ModuleType>();

        /// <summary>The host's activated module types.</summary>
        public static IEnumerable<ModuleType> GetActiveTypes()
        {
            lock (ActiveTypes) return ActiveTypes.ToList();
        }

        /// <summary>Activates a module type (the host's module builder does this).</summary>
        public static void ActivateType(Type type, string moduleName)
        {
            lock (ActiveTypes) ActiveTypes.Add(new ModuleType { FullTypeName = type.FullName, ModuleName = moduleName });
        }
    }
}

namespace Telerik.Sitefinity.Data
{
    public class ItemNotFoundException : Exception
    {
        public ItemNotFoundException(string message) : base(message) { }
    }
}

namespace Telerik.Sitefinity.Model.ContentLinks
{
    /// <summary>A relation from a parent item's field to a child item.</summary>
    public class ContentLink : IDataItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public Guid ParentItemId { get; set; }
        public string ParentItemType { get; set; }
        public string ParentItemProviderName { get; set; }
        public string ComponentPropertyName { get; set; }
        public Guid ChildItemId { get; set; }
        public string ChildItemType { get; set; }
        public string ChildItemProviderName { get; set; }
        public bool IsChildDeleted { get; set; }
        public float Ordinal { get; set; }
    }
}

namespace Telerik.Sitefinity.Data.ContentLinks
{
    public class ContentLinksDataProvider : DataProviderBase
    {
    }

    public class ContentLinksManager : ManagerBase<ContentLinksDataProvider>
    {
        /// <summary>A manager of the default provider (what a container builds).</summary>
        public ContentLinksManager() : this(null, null) { }

        private ContentLinksManager(string providerName, string transactionName) : base(providerName, transactionName) { }

        protected override string DefaultProviderName => "OpenAccessContentLinksProvider";

        public static ContentLinksManager GetManager() => new ContentLinksManager(null, null);
        public static ContentLinksManager GetManager(string providerName) => new ContentLinksManager(providerName, null);
        public static ContentLinksManager GetManager(string providerName, string transactionName) => new ContentLinksManager(providerName, transactionName);

        public IQueryable<ContentLink> GetContentLinks() => Work.Query<ContentLink>();

        public IQueryable<ContentLink> GetContentLinks(Guid parentItemId, Type parentItemType, string fieldName)
        {
            return GetContentLinks().Where(x => x.ParentItemId == parentItemId && x.ParentItemType == parentItemType.FullName && x.ComponentPropertyName == fieldName);
        }

        public ContentLink CreateContentLink(string fieldName, IDataItem parent, IDataItem child, string childProviderName = null)
        {
            return Work.Add(new ContentLink
            {
                ParentItemId = parent.Id,
                ParentItemType = ItemType(parent).FullName,
                ComponentPropertyName = fieldName,
                ChildItemId = child.Id,
                ChildItemType = ItemType(child).FullName,
                ChildItemProviderName = childProviderName ?? "OpenAccessDataProvider",
                Ordinal = GetContentLinks().Count(x => x.ParentItemId == parent.Id && x.ComponentPropertyName == fieldName)
            });
        }

        public void Delete(ContentLink link) => Work.Delete(link);

        internal static Type ItemType(IDataItem item) => (item as DynamicContent)?.DynamicType ?? item.GetType();
    }
}

namespace Telerik.Sitefinity.RelatedData
{
    /// <summary>Related data of an item: content links from the item's field, saved at once.</summary>
    public static class RelatedDataExtensions
    {
        public static IQueryable<T> GetRelatedItems<T>(this IDataItem item, string fieldName) where T : IDataItem
        {
            var links = ContentLinksManager.GetManager().GetContentLinks()
                .Where(x => x.ParentItemId == item.Id && x.ComponentPropertyName == fieldName && !x.IsChildDeleted)
                .OrderBy(x => x.Ordinal).ToList();
            return links.Select(x => DataStore.FindItem(x.ChildItemId)).OfType<T>().ToList().AsQueryable();
        }

        public static void CreateRelation(this IDataItem item, IDataItem relatedItem, string fieldName)
        {
            var manager = ContentLinksManager.GetManager();
            manager.CreateContentLink(fieldName, item, relatedItem);
            manager.SaveChanges();
        }

        public static void DeleteRelation(this IDataItem item, IDataItem relatedItem, string fieldName)
        {
            DeleteLinks(item, x => x.ComponentPropertyName == fieldName && x.ChildItemId == relatedItem.Id);
        }

        public static void DeleteRelations(this IDataItem item)
        {
            DeleteLinks(item, x => true);
        }

        public static void DeleteRelations(this IDataItem item, string fieldName)
        {
            DeleteLinks(item, x => x.ComponentPropertyName == fieldName);
        }

        private static void DeleteLinks(IDataItem item, Func<ContentLink, bool> match)
        {
            var manager = ContentLinksManager.GetManager();
            foreach (var link in manager.GetContentLinks().Where(x => x.ParentItemId == item.Id).Where(match).ToList())
            {
                manager.Delete(link);
            }
            manager.SaveChanges();
        }
    }
}
