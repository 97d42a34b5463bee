/*
 * Typed app-setting lookup by key, with an optional fallback def defaulting to default(T).
 */
using System.Web;

namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
	public interface IAppSettingsStorage
	{
		T Get<T>(string key,T def=default(T));
	}
}
