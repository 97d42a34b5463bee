/*
 * Read-only settings naming an SMS provider class and its JSON configuration.
 */
using System.Web;

namespace Zalrivel.Sitefinity.Utils.Settings.Interfaces
{
    public interface IUtilsAppSettings
    {
        string SMSProviderClassPath { get; }

        string SMSProviderConfigJson { get; }
	}
}
