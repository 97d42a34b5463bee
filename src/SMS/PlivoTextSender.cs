/*
 * Sends text messages through the Plivo API, using credentials and a source number decoded once at
 * construction from the SMS provider config JSON in app settings. Each SendText call gets a fresh
 * client from the factory and creates one message to a single destination.
 */
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;
using Zalrivel.Sitefinity.Utils.Settings.Interfaces;
using Zalrivel.Sitefinity.Utils.SMS.Interfaces;
using System;
using System.Collections.Generic;

namespace Zalrivel.Sitefinity.Utils.SMS
{
    public class PlivoTextSender : ITextSender
    {
        private readonly IUtilsAppSettings _appSettings;
        private readonly IJsonProvider _json;
        private readonly IPlivoApiFactory _plivoApiFactory;
        private readonly PlivoSettings _plivoSettings;

        /// <summary>
        /// No carrier domain is needed, and SendText ignores that argument.
        /// </summary>
        public bool RequiresDomain => false;

        public PlivoTextSender(
            IUtilsAppSettings appSettings,
            IJsonProvider json,
            IPlivoApiFactory plivoApiFactory)
        {
            _appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
            _json = json ?? throw new ArgumentNullException(nameof(json));
            _plivoApiFactory = plivoApiFactory ?? throw new ArgumentNullException(nameof(plivoApiFactory));

            // The settings are decoded only here, into a readonly field, so later changes to the
            // config JSON take effect only in a new instance.
            _plivoSettings = GetSettings();
        }

        public void SendText(string phone, string carrierDomain, string content)
        {
            if (string.IsNullOrWhiteSpace(phone)) throw new ArgumentNullException(nameof(phone));
            if (string.IsNullOrWhiteSpace(content)) throw new ArgumentNullException(nameof(content));

            // A 10-character number gets a leading 1, so 5551234567 becomes 15551234567. Any other
            // length is sent unchanged, and nothing checks that it is all digits.
            if(phone.Length == 10)
            {
                phone = "1" + phone;
            }

            var api = _plivoApiFactory.GetInstance(_plivoSettings.AuthId, _plivoSettings.AuthToken);

            var destinationPhone = new List<string>()
            {
                phone
            };

            string sourcePhone = _plivoSettings.SourcePhone;

            api.Message.Create(destinationPhone, content, sourcePhone);
        }

        private PlivoSettings GetSettings()
        {
            string json = _appSettings.SMSProviderConfigJson;

            return _json.Decode<PlivoSettings>(json);
        }
    }
}
