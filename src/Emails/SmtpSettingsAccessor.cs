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

                var senderProfile = SystemManager.GetNotificationService().GetSenderProfiles(new QueryParameters()).FirstOrDefault(x => x.IsDefault);
                if (!(senderProfile is ISenderProfile profile))
                {
                    return _settings = settings;
                }

                settings.DefaultSenderEmailAddress = profile.CustomProperties["defaultSenderEmailAddress"];
                settings.EnableSSL = Convert.ToBoolean(profile.CustomProperties["useSSL"]);
                settings.Host = profile.CustomProperties["host"];
                settings.Password = profile.CustomProperties["password"];
                settings.Port = Convert.ToInt32(profile.CustomProperties["port"]);
                settings.UserName = profile.CustomProperties["username"];

                return _settings = settings;
            }
        }
    }
}
