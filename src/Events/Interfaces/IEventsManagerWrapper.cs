/*
 * Obsolete contract, warned on at each use, offering events as a queryable and GetTemp over an
 * ILifecycleDataItem.
 */
using System;
using System.Linq;
using Telerik.Sitefinity.Events.Model;
using Telerik.Sitefinity.Lifecycle;

namespace Zalrivel.Sitefinity.Utils.Events.Interfaces
{
    [Obsolete("Use sitefinity manager instead")]
    public interface IEventsManagerWrapper
    {
        IQueryable<Event> GetEvents();
        ILifecycleDataItem GetTemp(ILifecycleDataItem item);
    }
}
