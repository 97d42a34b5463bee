/*
 * Sends email from EmbeddedTemplateEmailArgs; model and key are null when omitted.
 */
using System;

namespace Zalrivel.Sitefinity.Utils.Emails.Interfaces
{
    public interface IEmbeddedTemplateEmail
    {
        void SendTemplateEmail(EmbeddedTemplateEmailArgs args, object model = null, Guid? key = null);
    }
}
