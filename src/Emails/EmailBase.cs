/*
 * Sends one email built from EmailArgs. Send checks recipients and sender, renders the body
 * through the overridable GetBody, parses the address lists, then sends through a client from the
 * injected builder, retrying on failure. Subclasses supply the body in one of two ways. They can
 * override GetTemplateContent, whose text GetBody renders with RazorEngine under a key derived
 * from that text. Or they can override GetBody itself. The settings accessor is used only for the
 * fallback sender address.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using Zalrivel.Sitefinity.Utils.Emails.Interfaces;
using RazorEngine;

namespace Zalrivel.Sitefinity.Utils.Emails
{
    public abstract class EmailBase
    {
        private readonly ISmtpSettingsAccessor _settings;
        private readonly ISmtpClientBuilder _builder;

        protected EmailBase(ISmtpClientBuilder builder, ISmtpSettingsAccessor settings)
        {
            _builder = builder ?? throw new ArgumentNullException(nameof(builder));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public virtual void Send(EmailArgs args, object model = null)
        {
            if (args == null) { throw new ArgumentNullException(nameof(args)); }
            if (args.ToAddresses == null || args.ToAddresses.Count == 0) { throw new InvalidOperationException("To Addresses missing"); }

            // A blank sender falls back to the site default, and that value is written back into
            // the caller's args object.
            if (string.IsNullOrWhiteSpace(args.FromAddress))
            {
                args.FromAddress = _settings.Settings.DefaultSenderEmailAddress;
            }

            if (string.IsNullOrWhiteSpace(args.FromAddress))
            {
                throw new InvalidOperationException("From email missing (Set in Administrator > Settings > Advanced > System > SMTP Settings).");
            }

            var oMsg = new MailMessage
            {
                Subject = args.Subject,
                IsBodyHtml = args.IsHtml,
                BodyEncoding = Encoding.UTF8,
                SubjectEncoding = Encoding.UTF8,
                Body = GetBody(model)
            };

            if (args.Attachments != null)
            {
                foreach (Attachment attachment in args.Attachments)
                {
                    oMsg.Attachments.Add(attachment);
                }
            }

            if (!string.IsNullOrWhiteSpace(args.FromName))
            {
                oMsg.From = new MailAddress(args.FromAddress, args.FromName.Trim());
            }
            else
            {
                oMsg.From = new MailAddress(args.FromAddress);
            }

            // Each entry may hold several addresses. SetEmails splits them and drops malformed
            // ones, so To can end up empty even when ToAddresses was not.
            SetEmails(oMsg.To, args.ToAddresses);

            // if no destination addresses are specified, perform no work (nothing can be done anyway).
            if (oMsg.To.Count <= 0) { return; }

            SetEmails(oMsg.CC, args.CC);

            SetEmails(oMsg.Bcc, args.BCC);

            if (!string.IsNullOrWhiteSpace(args.ReplyTo))
            {
                SetEmails(oMsg.ReplyToList, new List<string> { args.ReplyTo });
            }

            using var oSmtp = _builder.GetClient(args.SmtpSettingsOverride);

            var maxRetries = 3;
            // With maxRetries at 3, count runs from 0 to 3. The filter catches failures on
            // attempts 0 to 2 and retries at once with no delay. A failure on attempt 3 is not
            // caught and propagates, so at most four sends are tried.
            for (var count = 0; count <= maxRetries; count++)
            {
                try
                {
                    oSmtp.Send(oMsg);
                }
                catch when (count < maxRetries)
                {
                    continue;
                }

                break;
            }
        }

        protected virtual string GetTemplateContent()
        {
            return "";
        }

        protected virtual string GetBody(object model = null)
        {
            var template = GetTemplateContent();
            // The key is the MD5-based Guid of the template text, so identical text reuses the
            // template RazorEngine has already compiled.
            return Razor.Parse(template, model, GetTemplateKey(template).ToString());
        }

        /// <summary>
        /// The same template gets the same key, so it is compiled once and then reused.
        /// </summary>
        protected static Guid GetTemplateKey(string template)
        {
            using (var md5 = MD5.Create())
            {
                // MD5 yields exactly 16 bytes, which is the length the Guid constructor requires.
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(template)));
            }
        }

        private void SetEmails(MailAddressCollection collection, IList<string> source)
        {
            if (source == null)
            {
                return;
            }

            foreach (var item in source)
            {
                foreach (var address in item.Split(';', ','))
                {
                    if (!string.IsNullOrWhiteSpace(address)) {
                        var thisAddress = address.Trim();
                        try
                        {
                            collection.Add(new MailAddress(thisAddress));
                        }
                        catch { /* skip */ }
                    }
                }
            }
        }
    }
}
