// Stand-in for the host CMS (Telerik.Sitefinity): the publishing system's inbound pipes and the
// publishing admin service that stores publishing points. Written from the library's callers; not
// the real product.
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Pages.Model;
using Telerik.Sitefinity.Publishing.Web.Services.Data;

namespace Telerik.Sitefinity.Publishing
{
    public class PipeSettings
    {
        public string PipeName { get; set; }
        public bool IsInbound { get; set; }
        public bool IsActive { get; set; } = true;
        public IDictionary<string, string> AdditionalData { get; } = new Dictionary<string, string>();
        public PublishingPoint PublishingPoint { get; set; }
    }

    public class PublishingPoint
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public IList<PipeSettings> PipeSettings { get; } = new List<PipeSettings>();
    }

    public interface IPipe
    {
        PipeSettings PipeSettings { get; }
        void Initialize(PipeSettings pipeSettings);
        void PushData(IList<PublishingSystemEventInfo> items);
    }

    public class PublishingSystemEventInfo
    {
        public object Item { get; set; }
        public string ItemAction { get; set; } = "SystemObjectModified";
        public string Language { get; set; }
    }

    /// <summary>
    /// The properties of one item that a pipe hands on. It carries the wrapped item's own fields
    /// from the start (its dynamic fields, else its public properties); a property the pipe sets
    /// takes the place of the field of that name.
    /// </summary>
    public class WrapperObject
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public WrapperObject(object wrappedObject)
        {
            WrappedObject = wrappedObject;
        }

        public object WrappedObject { get; }

        public IEnumerable<string> PropertyNames => _properties.Keys;

        public object GetProperty(string name)
        {
            if (_properties.TryGetValue(name, out var value)) return value;
            if (WrappedObject is IDynamicFieldsContainer dynamicItem) return dynamicItem.GetValue<object>(name);
            return WrappedObject?.GetType().GetProperty(name)?.GetValue(WrappedObject);
        }

        /// <summary>Sets a property that the wrapper already has or adds it.</summary>
        public void SetOrAddProperty(string name, object value) => _properties[name] = value;

        public void SetProperty(string name, object value) => _properties[name] = value;
    }

    /// <summary>
    /// Base of the inbound pipes: wraps each pushed item of its kind (the wrapper already shows the
    /// item's fields when the pipe's overridable setters run) and hands the wrapper objects on to
    /// <see cref="Output"/>.
    /// </summary>
    public abstract class InboundPipeBase<TItem> : IPipe where TItem : class
    {
        public PipeSettings PipeSettings { get; private set; }

        /// <summary>The wrapper objects handed on, in push order.</summary>
        public IList<WrapperObject> Output { get; } = new List<WrapperObject>();

        public virtual void Initialize(PipeSettings pipeSettings)
        {
            PipeSettings = pipeSettings;
        }

        public virtual void PushData(IList<PublishingSystemEventInfo> items)
        {
            foreach (var item in items.Select(x => x.Item).OfType<TItem>())
            {
                var wrapper = new WrapperObject(item);
                Wrap(wrapper, item);
                Output.Add(wrapper);
            }
        }

        protected abstract void Wrap(WrapperObject wrapperObject, TItem item);
    }
}

namespace Telerik.Sitefinity.Publishing.Pipes
{
    public class PageInboundPipe : InboundPipeBase<PageNode>
    {
        public const string PipeName = "PagePipe";

        protected override void Wrap(WrapperObject wrapperObject, PageNode node) => SetWrapperObjectProperties(wrapperObject, node);

        protected virtual void SetWrapperObjectProperties(WrapperObject wrapperObject, PageNode node)
        {
            wrapperObject.SetOrAddProperty("Id", node.Id.ToString());
            wrapperObject.SetOrAddProperty("Title", (string)node.Title);
            wrapperObject.SetOrAddProperty("Link", node.GetFullUrl());
        }
    }

    public class ContentInboundPipe : InboundPipeBase<IContent>
    {
        public const string PipeName = "ContentInboundPipe";

        protected override void Wrap(WrapperObject wrapperObject, IContent item) => SetProperties(wrapperObject, item);

        protected virtual void SetProperties(WrapperObject wrapperObject, IContent contentItem)
        {
            wrapperObject.SetOrAddProperty("Id", contentItem.Id.ToString());
            wrapperObject.SetOrAddProperty("Title", (string)contentItem.Title);
        }
    }
}

namespace Telerik.Sitefinity.DynamicModules.PublishingSystem
{
    using Telerik.Sitefinity.Publishing;

    public class DynamicContentInboundPipe : InboundPipeBase<DynamicContent>
    {
        public const string PipeName = "DynamicContentInboundPipe";

        protected override void Wrap(WrapperObject wrapperObject, DynamicContent item) => SetProperties(wrapperObject, item);

        protected virtual void SetProperties(WrapperObject wrapperObject, DynamicContent contentItem)
        {
            wrapperObject.SetOrAddProperty("Id", contentItem.Id.ToString());
            wrapperObject.SetOrAddProperty("Title", contentItem.GetValue<string>("Title"));
            wrapperObject.SetOrAddProperty("PublicationDate", contentItem.PublicationDate);
        }
    }
}

namespace Telerik.Sitefinity.Publishing.Configuration
{
    internal static class NamespaceHolder { }
}

namespace Telerik.Sitefinity.Publishing.Web.Services.Data
{
    public class PublishingPointViewModel
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public bool IsActive { get; set; }
    }

    public class PipeSettingsViewModel
    {
        public string ContentName { get; set; }
        public string PipeName { get; set; }
        public bool IsActive { get; set; }
    }

    public class PublishingPointDetailViewModel
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public string AdditionalFields { get; set; }
        public List<PipeSettingsViewModel> InboundSettings { get; set; } = new List<PipeSettingsViewModel>();
    }
}

namespace Telerik.Sitefinity.Publishing.Web.Services
{
    public class CollectionContext<T>
    {
        public CollectionContext(IEnumerable<T> items)
        {
            Items = items;
            TotalCount = items.Count();
        }

        public IEnumerable<T> Items { get; }
        public int TotalCount { get; }
    }

    public class DataItemContext<T>
    {
        public T Item { get; set; }
    }

    public interface IPublishingAdminService
    {
        CollectionContext<PublishingPointViewModel> GetPublishingPoints(string providerName, string sortExpression, int skip, int take, string filter);
        DataItemContext<PublishingPointDetailViewModel> GetPublishingPoint(string providerName, string pointId, bool isNew, string itemTemplateName);
        DataItemContext<PublishingPointDetailViewModel> SavePublishingPoint(DataItemContext<PublishingPointDetailViewModel> context, string providerName, string pointId, bool isNew);
    }

    /// <summary>
    /// Stores publishing points per provider. A new point lists an inbound setting, off, for each
    /// of the host's content types.
    /// </summary>
    public class PublishingAdminService : IPublishingAdminService
    {
        private static readonly Dictionary<string, List<PublishingPointDetailViewModel>> Points = new Dictionary<string, List<PublishingPointDetailViewModel>>();

        /// <summary>The host's content types and their pipes.</summary>
        public static IList<PipeSettingsViewModel> ContentTypes { get; } = new List<PipeSettingsViewModel>
        {
            new PipeSettingsViewModel { ContentName = "Static HTML in pages", PipeName = "PagePipe" },
            new PipeSettingsViewModel { ContentName = "News items", PipeName = "ContentInboundPipe" },
            new PipeSettingsViewModel { ContentName = "Events", PipeName = "ContentInboundPipe" },
            new PipeSettingsViewModel { ContentName = "Blog posts", PipeName = "ContentInboundPipe" }
        };

        private static readonly Dictionary<Guid, int> Saves = new Dictionary<Guid, int>();

        /// <summary>How many times the point with this id was saved.</summary>
        public static int SaveCount(Guid pointId)
        {
            lock (Points) return Saves.TryGetValue(pointId, out var count) ? count : 0;
        }

        private static List<PublishingPointDetailViewModel> Provider(string providerName)
        {
            if (!Points.TryGetValue(providerName ?? "", out var list)) Points[providerName ?? ""] = list = new List<PublishingPointDetailViewModel>();
            return list;
        }

        /// <summary>
        /// This stub ignores sortExpression and filter and pages the points in the order they were
        /// saved; the Sitefinity service sorts and filters the points by them.
        /// </summary>
        public CollectionContext<PublishingPointViewModel> GetPublishingPoints(string providerName, string sortExpression, int skip, int take, string filter)
        {
            lock (Points)
            {
                var items = Provider(providerName).Skip(skip).Take(take)
                    .Select(x => new PublishingPointViewModel { Id = x.Id, Title = x.Title, IsActive = x.IsActive }).ToList();
                return new CollectionContext<PublishingPointViewModel>(items);
            }
        }

        /// <summary>A copy of the stored point, or a new point when isNew.</summary>
        public DataItemContext<PublishingPointDetailViewModel> GetPublishingPoint(string providerName, string pointId, bool isNew, string itemTemplateName)
        {
            lock (Points)
            {
                if (isNew)
                {
                    return new DataItemContext<PublishingPointDetailViewModel>
                    {
                        Item = new PublishingPointDetailViewModel
                        {
                            Id = Guid.NewGuid(),
                            InboundSettings = ContentTypes.Select(x => new PipeSettingsViewModel { ContentName = x.ContentName, PipeName = x.PipeName }).ToList()
                        }
                    };
                }
                var id = Guid.Parse(pointId);
                var stored = Provider(providerName).FirstOrDefault(x => x.Id == id);
                if (stored == null) throw new ArgumentException("No publishing point with id " + pointId);
                return new DataItemContext<PublishingPointDetailViewModel> { Item = Copy(stored) };
            }
        }

        public DataItemContext<PublishingPointDetailViewModel> SavePublishingPoint(DataItemContext<PublishingPointDetailViewModel> context, string providerName, string pointId, bool isNew)
        {
            lock (Points)
            {
                var list = Provider(providerName);
                list.RemoveAll(x => x.Id == context.Item.Id);
                list.Add(Copy(context.Item));
                Saves[context.Item.Id] = SaveCount(context.Item.Id) + 1;
                return context;
            }
        }

        private static PublishingPointDetailViewModel Copy(PublishingPointDetailViewModel point)
        {
            return new PublishingPointDetailViewModel
            {
                Id = point.Id,
                Title = point.Title,
                IsActive = point.IsActive,
                AdditionalFields = point.AdditionalFields,
                InboundSettings = point.InboundSettings.Select(x => new PipeSettingsViewModel { ContentName = x.ContentName, PipeName = x.PipeName, IsActive = x.IsActive }).ToList()
            };
        }
    }
}
