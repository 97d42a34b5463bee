/*
 * Sends a text message by emailing it to the phone number's address at a carrier domain, building
 * plain-text email arguments and passing them to the injected string-email service.
 */
namespace Zalrivel.Utils.Web
{
    using Zalrivel.Sitefinity.Utils.Emails;
    using Zalrivel.Sitefinity.Utils.Emails.Interfaces;
    using Zalrivel.Utils.Web.Interfaces;
    using System;

    public class EmailTextSender : ITextSender
    {
        readonly IStringEmail _stringEmail;

        public EmailTextSender(IStringEmail stringEmail)
        {
            _stringEmail = stringEmail ?? throw new ArgumentNullException(nameof(stringEmail));
        }

        /// <summary>
        /// Sends text with email to carrier.
        /// </summary>
        /// <param name="phone">Phone</param>
        /// <param name="carrierDomain">Carrier domain</param>
        /// <param name="content">Content</param>
        public void SendText(string phone, string carrierDomain, string content)
        {
            // A blank or whitespace-only phone or domain is rejected with ArgumentNullException
            // before any address is built; content is not checked.
            if (string.IsNullOrWhiteSpace(phone))
            {
                throw new ArgumentNullException(nameof(phone));
            }

            if (string.IsNullOrWhiteSpace(carrierDomain))
            {
                throw new ArgumentNullException(nameof(carrierDomain));
            }

            var email = string.Format("{0}@{1}", phone.Trim(), carrierDomain.Trim());

            var emailArgs = new StringEmailArgs
            {
                ToAddresses = new System.Collections.Generic.List<string> { email },

                Subject = "",
                Body = content,
                IsHtml = false
            };

            // Delivery is left entirely to the injected service.
            _stringEmail.SendStringEmail(emailArgs);
        }
    }
}
