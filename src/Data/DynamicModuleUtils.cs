/*
 * Resolves an item id of a dynamic type to its master or live version through the manager's
 * lifecycle. It also publishes items and sets their workflow status.
 */
using System;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;
using Telerik.Sitefinity.DynamicModules;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Lifecycle;
namespace Zalrivel.Sitefinity.Utils.Data
{
	public class DynamicModuleUtils : IDynamicModuleUtils
	{
		public DynamicContent GetDataItemMaster(DynamicModuleManager manager, Type dynamicContentType, Guid id, bool checkPublished = false)
		{
			// The id may belong to any version. A match that is not the master is mapped to its
			// master below, and an unknown id gives null.
			var result = manager.GetDataItems(dynamicContentType).FirstOrDefault(x => x.Id == id);
			if (result == null)
			{
				return null;
			}
			if (result.Status != ContentLifecycleStatus.Master)
			{
				result = (DynamicContent)manager.Lifecycle.GetMaster(result);
			}
			// With checkPublished, a master that has never been published yields null.
			if (checkPublished && manager.Lifecycle.GetLive(result) == null)
			{
				return null;
			}
			return result;
		}
		public DynamicContent GetDataItemLive(DynamicModuleManager manager, Type dynamicContentType, Guid id)
		{
			var result = manager.GetDataItems(dynamicContentType).FirstOrDefault(x => x.Id == id);
			// A match that is not already live is mapped to its live version, which may be null.
			if (result != null && result.Status != ContentLifecycleStatus.Live)
			{
				result = (DynamicContent)manager.Lifecycle.GetLive(result);
			}
			if (result == null)
			{
				return null;
			}
			return result;
		}
		public void Publish(DynamicModuleManager manager, DynamicContent content)
		{
			manager.Lifecycle.Publish(content);
			content.SetWorkflowStatus(manager.Provider.ApplicationName, "Published");
		}
	}
}
