/*
 * Emails an exception report. SendErrorEmail validates its inputs, builds minimal args and passes
 * the exception as the model. The overridden GetBody turns that model into text instead of
 * rendering a template.
 */
using Zalrivel.Sitefinity.Utils.Emails.Interfaces;
using System;
using System.Collections.Generic;

namespace Zalrivel.Sitefinity.Utils.Emails
{
    public class ErrorEmail : EmailBase, IErrorEmail
    {
        public ErrorEmail(ISmtpClientBuilder builder, ISmtpSettingsAccessor settings) : base(builder, settings)
        {

        }

        public void SendErrorEmail(string subject, IList<string> emailTo, Exception ex)
        {
            if (subject == null) { throw new ArgumentNullException(nameof(subject)); }
            if (emailTo == null) { throw new ArgumentNullException(nameof(emailTo)); }
            if (ex == null) { throw new ArgumentNullException(nameof(ex)); }

            var args = new EmailArgs
            {
                Subject = subject,
                ToAddresses = emailTo
            };

            this.Send(args, ex);
   		}

		protected override string GetBody(object model = null)
		{
			// The model must be an Exception or null. Any other type throws InvalidCastException
			// here.
			var ex = (Exception)model;

			if (ex != null)
			{
				return ex.ToString();
			}
			else
			{
				return "An error has ocurred. I bet you'd like to know what that error is.  Well, I would too, but the exception was null.";
			}
		}
	}
}
