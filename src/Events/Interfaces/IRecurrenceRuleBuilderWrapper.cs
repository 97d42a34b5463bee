/*
 * Obsolete contract in the try-parse pattern: it returns whether a recurrence expression parsed
 * and hands the descriptor back through an out parameter.
 */
using System;
using Telerik.Sitefinity.RecurrentRules;

namespace Zalrivel.Sitefinity.Utils.Events.Interfaces
{
    [Obsolete("Use sitefinity RecurrenceRuleBuilder instead")]
    public interface IRecurrenceRuleBuilderWrapper
    {
        bool TryParseRecurrenceExpression(string recurrenceExpression, out IRecurrenceDescriptor descriptor);
    }
}
