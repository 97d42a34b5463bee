/*
 * Creates an SmtpClient from either a per-message override or the shared settings. The caller owns
 * the returned client and disposes it.
 */
using System;
using System.Net;
using System.Net.Mail;
using Zalrivel.Sitefinity.Utils.Emails.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Emails
{
    public class SmtpClientBuilder : ISmtpClientBuilder
    {
        private readonly ISmtpSettingsAccessor _smtpSettingsAccessor;

        public SmtpClientBuilder(ISmtpSettingsAccessor smtpSettingsAccessor)
        {
            _smtpSettingsAccessor = smtpSettingsAccessor ?? throw new ArgumentNullException(nameof(smtpSettingsAccessor));
        }

        public SmtpClient GetClient(SmtpSettings smtpSettingsOverride = null)
        {
            // An override replaces the stored settings entirely; its values are not merged field
            // by field with the shared ones.
            var settings = smtpSettingsOverride ?? _smtpSettingsAccessor.Settings;
            if (settings == null) { throw new ArgumentNullException(nameof(settings)); }

            var oSmtp = new SmtpClient(settings.Host, settings.Port)
            {
                EnableSsl = settings.EnableSSL
            };

            // Credentials are attached only when both the user name and the password are
            // non-blank. Otherwise the client keeps its default credentials.
            if (!string.IsNullOrWhiteSpace(settings.UserName) && !string.IsNullOrWhiteSpace(settings.Password))
            {
                oSmtp.Credentials = new NetworkCredential(settings.UserName, settings.Password);
            }

            return oSmtp;
        }
    }
}
