/*
 * Turns a list of Sitefinity events into a flat, date-filtered list sorted by start. Each
 * recurrent event is expanded into one copy per occurrence of its parsed recurrence rule, while
 * single events pass through unchanged. Both date bounds are optional and inclusive. The injected
 * rule builder is used only to parse recurrence expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Events.Interfaces;
using Telerik.Sitefinity.Events.Model;
using Telerik.Sitefinity.RecurrentRules;

namespace Zalrivel.Sitefinity.Utils.Events
{
    public class RecurrenceProcessor : IRecurrenceProcessor
    {
        private readonly RecurrenceRuleBuilder _ruleBuilder;

        public RecurrenceProcessor(RecurrenceRuleBuilder ruleBuilder)
        {
            _ruleBuilder = ruleBuilder;
        }

        public IList<Event> BuildEventsFromRecurrence(IList<Event> events, DateTime? startDate = null, DateTime? endDate = null)
        {
            if (events == null)
            {
                throw new ArgumentNullException(nameof(events));
            }

            var childEvents = new List<Event>();
            foreach (var evt in events)
            {
                if (evt.IsRecurrent)
                {
                    IRecurrenceDescriptor result = null;
                    // An event whose recurrence expression does not parse has no occurrences.
                    if (!_ruleBuilder.TryParseRecurrenceExpression(evt.RecurrenceExpression, out result))
                    {
                        continue;
                    }

                    // Occurrences are compared with the bounds exactly as the descriptor returns
                    // them, whereas single events below are converted with ToLocalTime first.
                    foreach (var occurrence in result.Occurrences.ToList())
                    {
                        if (endDate != null && occurrence > endDate)
                        {
                            continue;
                        }
                        if (startDate != null && occurrence < startDate)
                        {
                            continue;
                        }

                        // Each copy keeps the parent's Id, so several returned events can share
                        // one Id and differ only in EventStart and EventEnd. EventEnd is the
                        // occurrence plus the rule's duration.
                        var childEvent = new Event
                        {
                            Id = evt.Id,
                            EventStart = occurrence,
                            EventEnd = occurrence.Add(result.Duration),
                            Title = evt.Title,
                            Content = evt.Content,
                            Summary = evt.Summary,
                            Location = evt.Location,
                            AllDayEvent = evt.AllDayEvent,
                            Description = evt.Description,
                            Country = evt.Country,
                            City = evt.City,
                            Street = evt.Street,
                            State = evt.State,
                            UrlName = evt.UrlName,
                            OriginalContentId = evt.OriginalContentId,
                            ContactCell = evt.ContactCell,
                            ContactEmail = evt.ContactEmail,
                            ContactName = evt.ContactName,
                            ContactWeb = evt.ContactWeb,
                            ContactPhone = evt.ContactPhone,
                            PublicationDate = evt.PublicationDate,
                            Owner = evt.Owner,
                            DateCreated = evt.DateCreated,
                            LastModified = evt.LastModified,
                            LastModifiedBy = evt.LastModifiedBy,
                            IsRecurrent = evt.IsRecurrent
                        };
                        // Replaces the content copied in the initializer with the parent's
                        // persisted content value.
                        childEvent.Content = evt.Content.PersistedValue;
                        childEvents.Add(childEvent);
                    }
                }
                else
                {
                    // A single event is kept only if it ends by endDate, using its start when it
                    // has no end. Example: with a window of 1 to 31 January, an event from 30
                    // January to 2 February is dropped.
                    if (endDate != null && (evt.EventEnd ?? evt.EventStart).ToLocalTime() > endDate)
                    {
                        continue;
                    }
                    // Bounds are inclusive, so an event starting exactly at startDate is kept.
                    if (startDate != null && evt.EventStart.ToLocalTime() < startDate)
                    {
                        continue;
                    }

                    childEvents.Add(evt);
                }
            }

            // Single events are returned as the same instances that were passed in. OrderBy is
            // stable, so events with equal starts keep their input order.
            return childEvents.OrderBy(x => x.EventStart).ToList();
        }
    }
}
