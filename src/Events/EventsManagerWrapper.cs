/*
 * Obsolete thin wrapper that exposes two EventsManager operations behind an interface.
 */
using System;
using System.Globalization;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Events.Interfaces;
using Telerik.Sitefinity.Events.Model;
using Telerik.Sitefinity.Lifecycle;
using Telerik.Sitefinity.Modules.Events;

namespace Zalrivel.Sitefinity.Utils.Events
{
    [Obsolete("Use sitefinity manager instead")]
    public class EventsManagerWrapper : IEventsManagerWrapper
    {
        private readonly EventsManager _eventManager;

        public EventsManagerWrapper(EventsManager eventManager)
        {
            // A null manager fails at construction rather than on the first query.
            _eventManager = eventManager ?? throw new ArgumentNullException(nameof(eventManager));
        }

        public IQueryable<Event> GetEvents()
        {
            return _eventManager.GetEvents();
        }

        public ILifecycleDataItem GetTemp(ILifecycleDataItem item)
        {
            // The cast tells the compiler which GetTemp overload receives the null culture
            // argument.
            return _eventManager.Lifecycle.GetTemp(item, (CultureInfo)null);
        }
    }
}
