/*
 * Sends a subject and an Exception by email to a list of recipients.
 */
using System;
using System.Collections.Generic;

namespace Zalrivel.Sitefinity.Utils.Emails.Interfaces
{
    public interface IErrorEmail
    {
        void SendErrorEmail(string subject, IList<string> emailTo, Exception ex);
    }
}
