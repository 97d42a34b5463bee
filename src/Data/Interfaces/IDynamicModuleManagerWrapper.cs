/*
 * Obsolete contract exposing a dynamic module's data provider, lifecycle decorator and application
 * name, along with reads, creates, publishes and saves of DynamicContent items, several of them
 * returned as IDynamicContentWrapper.
 */
using System;
using System.Linq;
using Telerik.Sitefinity.DynamicModules;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.Lifecycle;

namespace Zalrivel.Sitefinity.Utils.Data.Interfaces
{
  [Obsolete("Use Sitefinity DynamicModuleManager and Zalrivel.Sitefinity.Utils.Data.Interfaces.IDynamicModuleUtils instead")]
  public interface IDynamicModuleManagerWrapper
  {
    DynamicModuleDataProvider Provider { get; }
    ILifecycleDecorator Lifecycle { get; }
    string ApplicationName { get; }
    /// <summary>
    /// Unlike the three properties above, which are read-only, this one can be set.
    /// </summary>
    bool SuppressSecurityChecks { get; set; }
    DynamicContent GetDataItem(Type dynamicContentType, Guid id);
    IDynamicContentWrapper GetWrappedDataItem(Type dynamicContentType, Guid id);
    IQueryable<DynamicContent> GetDataItems(Type dynamicContentType);
    DynamicContent CreateDataItem(Type dynamicContentType);
    ILifecycleDataItem GetTemp(ILifecycleDataItem item);
    void SaveChanges();
    IDynamicContentWrapper CreateWrappedDataItem(Type dynamicContentType);
    /// <summary>
    /// checkPublished is false when the caller omits it.
    /// </summary>
    IDynamicContentWrapper GetDataItemMaster(Type dynamicContentType, Guid id, bool checkPublished = false);
    IDynamicContentWrapper GetDataItemLive(Type dynamicContentType, Guid id);
    /// <summary>
    /// Publish has two overloads, one for a raw item and one for a wrapper.
    /// </summary>
    void Publish(DynamicContent content);
    void Publish(IDynamicContentWrapper content);
  }
}
