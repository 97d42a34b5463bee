/*
 * Contract for master and live lookups and publishing of DynamicContent, where each method takes
 * the DynamicModuleManager to use as its first argument.
 */
using System;
using Telerik.Sitefinity.DynamicModules;
using Telerik.Sitefinity.DynamicModules.Model;

namespace Zalrivel.Sitefinity.Utils.Data.Interfaces
{
	public interface IDynamicModuleUtils
	{
		DynamicContent GetDataItemMaster(DynamicModuleManager manager, Type dynamicContentType, Guid id, bool checkPublished = false);
		DynamicContent GetDataItemLive(DynamicModuleManager manager, Type dynamicContentType, Guid id);
		void Publish(DynamicModuleManager manager, DynamicContent content);
	}
}
