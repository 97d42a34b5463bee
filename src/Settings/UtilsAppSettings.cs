/*
 * Reads the SMS provider type name and its config JSON from app settings storage on every access.
 * It passes the email text sender type and an empty JSON object as the defaults.
 */
using Zalrivel.Sitefinity.Utils.Settings.Interfaces;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;
using System;

namespace Zalrivel.Sitefinity.Utils.Settings
{
    public class UtilsAppSettings : IUtilsAppSettings
    {
        private readonly IAppSettingsStorage _appSettingsStorage;

        public UtilsAppSettings(IAppSettingsStorage appSettingsStorage)
        {
            this._appSettingsStorage = appSettingsStorage ?? throw new ArgumentNullException(nameof(appSettingsStorage));
        }

        public string SMSProviderClassPath => _appSettingsStorage.Get("Zalrivel_Utils_SMSProvider", "Zalrivel.Sitefinity.Utils.SMS.EmailTextSender,Zalrivel.Sitefinity.Utils");
        public string SMSProviderConfigJson => _appSettingsStorage.Get("Zalrivel_Utils_SMSProvider_Config_Json", "{}");
    }
}
