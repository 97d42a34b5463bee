/*
 * Sends a text message as a plain-text email to the address phone@carrierDomain through the
 * injected email sender. Delivery therefore relies on the carrier domain the caller supplies.
 */
using System;
using System.Collections.Generic;
using Zalrivel.Sitefinity.Utils.Emails;
using Zalrivel.Sitefinity.Utils.Emails.Interfaces;
using Zalrivel.Sitefinity.Utils.SMS.Interfaces;

namespace Zalrivel.Sitefinity.Utils.SMS
{
    public class EmailTextSender : ITextSender
    {
        private readonly IStringEmail _stringEmail;
        
        public EmailTextSender(IStringEmail stringEmail)
        {
            _stringEmail = stringEmail ?? throw new ArgumentNullException(nameof(stringEmail));
        }

        /// <summary>
        /// Callers must pass a carrier domain, because SendText builds the recipient address from
        /// it.
        /// </summary>
        public bool RequiresDomain => true;

        public void SendText(string phone, string carrierDomain, string content)
        {
            if (string.IsNullOrWhiteSpace(phone)) throw new ArgumentNullException(nameof(phone));
            if (string.IsNullOrWhiteSpace(carrierDomain)) throw new ArgumentNullException(nameof(carrierDomain));
            //content can be empty

            string toAddress = $"{phone.Trim()}@{carrierDomain.Trim()}";

            var args = new StringEmailArgs()
            {
                ToAddresses = new List<string> { toAddress },
                Subject = "",
                Body = content,
                IsHtml = false
            };

            _stringEmail.SendStringEmail(args);
        }
    }
}
