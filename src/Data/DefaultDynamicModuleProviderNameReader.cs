/*
 * Finds the dynamic module whose active types include the given CLR type, matched by full name,
 * and returns that module's default provider name.
 */
using System;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;
using Telerik.Sitefinity.DynamicModules;
using Telerik.Sitefinity.DynamicModules.Builder;
namespace Zalrivel.Sitefinity.Utils.Data
{
	public class DefaultDynamicModuleProviderNameReader : IDefaultDynamicModuleProviderNameReader
	{
		public string GetDefaultProviderName(Type dynamicModuleType)
		{
			var activeTypeNames = ModuleBuilderManager.GetActiveTypes();
			var thisTypeNameResult = activeTypeNames.Where(t => t.FullTypeName == dynamicModuleType.FullName);
			var thisType = thisTypeNameResult.FirstOrDefault();
			// When no active type matches, a null module name is passed on to Sitefinity as it is.
			var providerName = DynamicModuleManager.GetDefaultProviderName(thisType?.ModuleName);
			return providerName;
		}
	}
}
