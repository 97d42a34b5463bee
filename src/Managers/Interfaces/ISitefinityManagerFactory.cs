/*
 * Hands out Sitefinity managers by generic type, with optional provider and transaction names. It
 * also has dedicated getters for a type's default dynamic module manager and the system role
 * manager.
 */
using System;
using Telerik.Sitefinity.DynamicModules;
using Telerik.Sitefinity.Security;

namespace Zalrivel.Sitefinity.Utils.Managers.Interfaces
{
	public interface ISitefinityManagerFactory
	{
		TManager GetManager<TManager>(string providerName = null, string transactionName = null) where TManager : class;
        DynamicModuleManager GetDefaultDynamicModuleManager(Type type, string transactionName = null);
        RoleManager GetSystemRoleManager(string transactionName = null);
    }
}
