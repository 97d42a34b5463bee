/*
 * Reads typed values from the application's appSettings section and returns a caller-supplied
 * default for missing or blank keys.
 */
using System.Collections.Specialized;
using System.Configuration;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public class AppSettingsStorage : IAppSettingsStorage
    {
        /// <summary>
        /// Интерфейс к web.config
        /// </summary>
        private readonly NameValueCollection _settings;

        public AppSettingsStorage()
        {
            _settings = ConfigurationManager.AppSettings;
        }

        public T Get<T>(string key, T def = default(T))
        {
            var value = _settings[key];

            if (string.IsNullOrWhiteSpace(value)) return def;
                
            value = value.Trim();
            // Convert.ChangeType does the conversion, so a value that cannot convert, such as
            // "abc" read as int, throws instead of returning the default.
            return (T)System.Convert.ChangeType(value, typeof(T));
        }
    }
}
