/*
 * Hands out Sitefinity managers: a dynamic module manager on the provider that the injected reader
 * names for a type, any manager type through its static GetManager(string, string), and the role
 * manager for the AppRoles provider. Each passes its optional transaction name straight through.
 */
using System;
using System.Reflection;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;
using Zalrivel.Sitefinity.Utils.Managers.Interfaces;
using Telerik.Sitefinity.DynamicModules;
using Telerik.Sitefinity.Security;

namespace Zalrivel.Sitefinity.Utils.Managers
{
	public class SitefinityManagerFactory : ISitefinityManagerFactory
	{
		private readonly IDefaultDynamicModuleProviderNameReader _defaultDynamicModuleProviderNameReader;

		public SitefinityManagerFactory(IDefaultDynamicModuleProviderNameReader defaultDynamicModuleProviderNameReader)
		{
			_defaultDynamicModuleProviderNameReader = defaultDynamicModuleProviderNameReader;
		}

		public DynamicModuleManager GetDefaultDynamicModuleManager(Type type, string transactionName = null)
		{
			var providerName = _defaultDynamicModuleProviderNameReader.GetDefaultProviderName(type);
			return DynamicModuleManager.GetManager(providerName, transactionName);
		}

		public TManager GetManager<TManager>(string providerName = null, string transactionName = null)
			where TManager : class
		{
			// Finds a public static GetManager that takes exactly two strings; if TManager has
			// none, method is null and the Invoke below throws NullReferenceException.
			MethodInfo method = typeof(TManager).GetMethod("GetManager", BindingFlags.Public | BindingFlags.Static, null,
						new Type[] { typeof(string), typeof(string) }, null);

			// The 'as' cast gives null when the returned object is not a TManager.
			var manager = method.Invoke(null, new object[] { providerName, transactionName }) as TManager;
			return manager;
		}

		public RoleManager GetSystemRoleManager(string transactionName = null)
		{
			return RoleManager.GetManager("AppRoles", transactionName);
		}
	}
}
