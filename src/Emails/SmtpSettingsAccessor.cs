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

                _settings = new SmtpSettings
                {
                    DefaultSenderEmailAddress = "noreply@mailer.example",
                    Host = "localhost",
                    Port = 25
                };

                var senderProfile = SystemManager.GetNotificationService().GetSenderProfiles(new QueryParameters()).FirstOrDefault(x => x.IsDefault);
                if (!(senderProfile is ISenderProfile profile))
                {
                    return _settings;
                }

                _settings.DefaultSenderEmailAddress = profile.CustomProperties["defaultSenderEmailAddress"];
                _settings.EnableSSL = Convert.ToBoolean(profile.CustomProperties["useSSL"]);
                _settings.Host = profile.CustomProperties["host"];
                _settings.Password = profile.CustomProperties["password"];
                _settings.Port = Convert.ToInt32(profile.CustomProperties["port"]);
                _settings.UserName = profile.CustomProperties["username"];

                return _settings;
            }
        }
    }
}
