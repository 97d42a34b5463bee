// Stand-in for the host CMS (Telerik.Sitefinity): base data model, lifecycle and the in-memory
// store behind every manager. Written from the library's callers; not the real product.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Lifecycle;

namespace Telerik.Sitefinity.Model
{
    public interface IDataItem
    {
        Guid Id { get; }
    }

    public interface IDynamicFieldsContainer : IDataItem
    {
        T GetValue<T>(string fieldName);
        void SetValue(string fieldName, object value);
    }

    public static class DynamicFieldsContainerExtensions
    {
        public static object GetValue(this IDynamicFieldsContainer item, string fieldName) => item.GetValue<object>(fieldName);
    }

    public interface IContent : IDataItem
    {
        Lstring Title { get; set; }
    }

    /// <summary>A localizable string; here it holds one value.</summary>
    public class Lstring
    {
        public Lstring() { }
        public Lstring(string value) { Value = value; }
        public string Value { get; set; }
        public string PersistedValue => Value;
        public string Trim() => Value?.Trim();
        public override string ToString() => Value ?? string.Empty;
        public static implicit operator string(Lstring value) => value?.Value;
        public static implicit operator Lstring(string value) => new Lstring(value);
    }
}

namespace Telerik.Sitefinity.GenericContent.Model
{
    using Telerik.Sitefinity.Model;

    public enum ContentLifecycleStatus
    {
        Master = 1,
        Temp = 2,
        Live = 4,
        Deleted = 8
    }

    public interface ILocatable : IDataItem
    {
    }

    public interface IHasUrlName
    {
        Lstring UrlName { get; set; }
    }

    /// <summary>Base of the content items; a lifecycle item with master, temp and live copies.</summary>
    public class Content : IContent, ILifecycleDataItem, IHasUrlName, ILocatable
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public Guid OriginalContentId { get; set; }
        public ContentLifecycleStatus Status { get; set; } = ContentLifecycleStatus.Master;
        public bool Visible { get; set; }
        public Lstring Title { get; set; }
        public Lstring UrlName { get; set; }
        public Lstring Summary { get; set; }
        public Lstring Description { get; set; }
        public DateTime PublicationDate { get; set; }
        public DateTime DateCreated { get; set; } = DateTime.UtcNow;
        public DateTime LastModified { get; set; } = DateTime.UtcNow;
        public Guid LastModifiedBy { get; set; }
        public Guid Owner { get; set; }
        public string ApplicationName { get; set; } = "/";

        public virtual ILifecycleDataItem CopyAs(ContentLifecycleStatus status)
        {
            var copy = (Content)MemberwiseClone();
            copy.Id = Guid.NewGuid();
            copy.Status = status;
            copy.OriginalContentId = Id;
            return copy;
        }
    }

    public class ContentItem : Content
    {
    }
}

namespace Telerik.Sitefinity.Lifecycle
{
    using Telerik.Sitefinity.Model;

    public interface ILifecycleDataItem : IDataItem
    {
        Guid OriginalContentId { get; set; }
        ContentLifecycleStatus Status { get; set; }
        bool Visible { get; set; }
        /// <summary>Makes the temp or live copy of this master item.</summary>
        ILifecycleDataItem CopyAs(ContentLifecycleStatus status);
    }

    public interface ILifecycleDecorator
    {
        ILifecycleDataItem GetMaster(ILifecycleDataItem item);
        ILifecycleDataItem GetTemp(ILifecycleDataItem item);
        ILifecycleDataItem GetTemp(ILifecycleDataItem item, CultureInfo culture);
        ILifecycleDataItem GetLive(ILifecycleDataItem item);
        ILifecycleDataItem Publish(ILifecycleDataItem item);
    }

    /// <summary>
    /// Keeps the master, temp and live copies of an item linked through OriginalContentId, in
    /// the unit of work of the manager that owns it.
    /// </summary>
    public class LifecycleDecorator : ILifecycleDecorator
    {
        private readonly UnitOfWork _work;

        public LifecycleDecorator(UnitOfWork work)
        {
            _work = work;
        }

        public ILifecycleDataItem GetMaster(ILifecycleDataItem item)
        {
            if (item == null || item.Status == ContentLifecycleStatus.Master) return item;
            return _work.Query<ILifecycleDataItem>().FirstOrDefault(x => x.Id == item.OriginalContentId);
        }

        public ILifecycleDataItem GetTemp(ILifecycleDataItem item) => GetTemp(item, null);

        /// <summary>
        /// The culture is ignored in this stub, which keeps a single temp copy per master and
        /// replaces it on every call; Sitefinity checks the item out in the given culture.
        /// </summary>
        public ILifecycleDataItem GetTemp(ILifecycleDataItem item, CultureInfo culture)
        {
            var master = GetMaster(item);
            if (master == null) return null;
            var temp = Copy(master, ContentLifecycleStatus.Temp);
            return temp;
        }

        public ILifecycleDataItem GetLive(ILifecycleDataItem item)
        {
            if (item == null || item.Status == ContentLifecycleStatus.Live) return item;
            var master = GetMaster(item);
            if (master == null) return null;
            return _work.Query<ILifecycleDataItem>().FirstOrDefault(x => x.Status == ContentLifecycleStatus.Live && x.OriginalContentId == master.Id);
        }

        public ILifecycleDataItem Publish(ILifecycleDataItem item)
        {
            var master = GetMaster(item);
            if (master == null) throw new ArgumentException("The item has no master.", nameof(item));
            var live = Copy(master, ContentLifecycleStatus.Live);
            live.Visible = true;
            return live;
        }

        private ILifecycleDataItem Copy(ILifecycleDataItem master, ContentLifecycleStatus status)
        {
            var old = _work.Query<ILifecycleDataItem>().FirstOrDefault(x => x.Status == status && x.OriginalContentId == master.Id);
            var copy = master.CopyAs(status);
            if (old != null)
            {
                _work.Delete(old);
                ((dynamic)copy).Id = old.Id;
            }
            _work.Add(copy);
            return copy;
        }
    }
}

namespace Telerik.Sitefinity.Data
{
    using Telerik.Sitefinity.Model;

    /// <summary>The committed items of one manager type and provider.</summary>
    public class DataStore
    {
        private static readonly Dictionary<string, DataStore> Stores = new Dictionary<string, DataStore>();
        internal readonly List<object> Items = new List<object>();

        public static DataStore Get(string kind, string providerName)
        {
            lock (Stores)
            {
                var key = kind + "|" + providerName;
                if (!Stores.TryGetValue(key, out var store))
                {
                    Stores[key] = store = new DataStore();
                }
                return store;
            }
        }

        /// <summary>Finds a committed item of any manager by its id.</summary>
        public static IDataItem FindItem(Guid id)
        {
            lock (Stores)
            {
                foreach (var store in Stores.Values)
                {
                    lock (store.Items)
                    {
                        var found = store.Items.OfType<IDataItem>().FirstOrDefault(x => x.Id == id);
                        if (found != null) return found;
                    }
                }
            }
            return null;
        }

        /// <summary>Empties every store (the host restarting).</summary>
        public static void Reset()
        {
            lock (Stores) Stores.Clear();
        }
    }

    /// <summary>A manager's pending changes over its store, committed by SaveChanges.</summary>
    public class UnitOfWork
    {
        private readonly DataStore _store;
        private readonly List<object> _added = new List<object>();
        private readonly List<object> _deleted = new List<object>();

        public UnitOfWork(DataStore store)
        {
            _store = store;
        }

        public IQueryable<T> Query<T>()
        {
            List<object> items;
            lock (_store.Items) items = _store.Items.ToList();
            return items.Concat(_added).Where(x => !_deleted.Contains(x)).OfType<T>().ToList().AsQueryable();
        }

        public T Add<T>(T item)
        {
            _added.Add(item);
            return item;
        }

        public void Delete(object item)
        {
            if (!_added.Remove(item)) _deleted.Add(item);
        }

        public void SaveChanges()
        {
            lock (_store.Items)
            {
                _store.Items.RemoveAll(x => _deleted.Contains(x));
                _store.Items.AddRange(_added);
            }
            _added.Clear();
            _deleted.Clear();
        }
    }

    public class DataProviderBase
    {
        public string Name { get; set; }
        public string ApplicationName { get; set; } = "/";
        public bool SuppressSecurityChecks { get; set; }
    }

    /// <summary>
    /// Base of the managers: one provider (its settings kept per provider name) and one unit of
    /// work over that provider's store.
    /// </summary>
    public abstract class ManagerBase<TProvider> where TProvider : DataProviderBase, new()
    {
        private static readonly Dictionary<string, TProvider> Providers = new Dictionary<string, TProvider>();

        protected ManagerBase(string providerName, string transactionName)
        {
            ProviderName = string.IsNullOrEmpty(providerName) ? DefaultProviderName : providerName;
            TransactionName = transactionName;
            lock (Providers)
            {
                var key = GetType().FullName + "|" + ProviderName;
                if (!Providers.TryGetValue(key, out var provider))
                {
                    Providers[key] = provider = new TProvider { Name = ProviderName };
                }
                Provider = provider;
            }
            Work = new UnitOfWork(DataStore.Get(GetType().FullName, ProviderName));
        }

        protected virtual string DefaultProviderName => "OpenAccessDataProvider";
        public string ProviderName { get; }
        public string TransactionName { get; }
        public TProvider Provider { get; }
        protected UnitOfWork Work { get; }

        public virtual void SaveChanges()
        {
            Work.SaveChanges();
        }
    }
}
