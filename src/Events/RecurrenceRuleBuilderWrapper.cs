/*
 * Obsolete wrapper that exposes RecurrenceRuleBuilder's expression parsing behind an interface.
 */
using System;
using Zalrivel.Sitefinity.Utils.Events.Interfaces;
using Telerik.Sitefinity.RecurrentRules;

namespace Zalrivel.Sitefinity.Utils.Events
{
    [Obsolete("Use sitefinity RecurrenceRuleBuilder instead")]
    public class RecurrenceRuleBuilderWrapper : IRecurrenceRuleBuilderWrapper
    {
        private readonly RecurrenceRuleBuilder _builder;

        public RecurrenceRuleBuilderWrapper(RecurrenceRuleBuilder builder)
        {
            // A null builder is rejected at construction.
            if (builder == null) { throw new ArgumentNullException(nameof(builder)); }
            _builder = builder;
        }

        public bool TryParseRecurrenceExpression(string recurrenceExpression, out IRecurrenceDescriptor descriptor)
        {
            // Both the result and the out descriptor come straight from the builder.
            return _builder.TryParseRecurrenceExpression(recurrenceExpression, out descriptor);
        }
    }
}
