/*
 * Reads SMTP settings once from Sitefinity's default notification sender profile and caches them
 * in the instance. When there is no default profile, it caches local fallback values instead.
 */
using Zalrivel.Sitefinity.Utils.Emails.Interfaces;
using System;
using System.Linq;
using Telerik.Sitefinity.Services;
using Telerik.Sitefinity.Services.Notifications;
using Telerik.Sitefinity.Services.Notifications.Configuration;

namespace Zalrivel.Sitefinity.Utils.Emails
{
    public class SmtpSettingsAccessor : ISmtpSettingsAccessor
    {
        private SmtpSettings _settings;

        public SmtpSettings Settings
        {
            get
            {
                // Once a value is cached, later changes to the sender profile are not seen by this
                // instance.
                if (_settings != null)
                {
                    return _settings;
                }

                // Filled in a local and kept only once complete, so a concurrent or failed first read
                // never leaves half-filled defaults in place.
                var settings = new SmtpSettings
                {
                    DefaultSenderEmailAddress = "noreply@mailer.example",
                    Host = "localhost",
                    Port = 25
                };

                // Only a profile flagged IsDefault is used. If several are flagged, FirstOrDefault
                // takes the first.
                var senderProfile = SystemManager.GetNotificationService().GetSenderProfiles(new QueryParameters()).FirstOrDefault(x => x.IsDefault);
                if (senderProfile == null)
                {
                    return _settings = settings;
                }

                settings.DefaultSenderEmailAddress = senderProfile.CustomProperties["defaultSenderEmailAddress"];
                // Convert.ToBoolean and Convert.ToInt32 return false and 0 for a null string. They
                // throw FormatException for text that is not a boolean or an integer, such as
                // "yes".
                settings.EnableSSL = Convert.ToBoolean(senderProfile.CustomProperties["useSSL"]);
                settings.Host = senderProfile.CustomProperties["host"];
                settings.Password = senderProfile.CustomProperties["password"];
                settings.Port = Convert.ToInt32(senderProfile.CustomProperties["port"]);
                settings.UserName = senderProfile.CustomProperties["username"];

                return _settings = settings;
            }
        }
    }
}
