/*
 * Contract that returns events built from a list's recurrences; both optional date bounds default
 * to null.
 */
using System;
using System.Collections.Generic;
using Telerik.Sitefinity.Events.Model;

namespace Zalrivel.Sitefinity.Utils.Events.Interfaces
{
    public interface IRecurrenceProcessor
    {
        IList<Event> BuildEventsFromRecurrence(IList<Event> events, DateTime? startDate = null, DateTime? endDate = null);
    }
}
