/*
 * Puts a DynamicModuleManager behind IDynamicModuleManagerWrapper. Reads, creation, saving and the
 * provider's security flag go to the manager directly. Master, live and publish operations go
 * through IDynamicModuleUtils with the same manager. The Wrapped and Master/Live methods return
 * DynamicContentWrapper objects around what comes back. Either constructor leaves both a manager
 * and a utils object in place.
 */
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.DynamicModules;
using Telerik.Sitefinity.DynamicModules.Model;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Lifecycle;
using Telerik.Sitefinity.Taxonomies;
using System;
using System.Linq;
using System.Linq.Expressions;
using Zalrivel.Sitefinity.Utils.Data.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Data
{
  /// <summary>Wraps the <see cref="DynamicModuleManager"/> e.g. to allow usage in mock scenarios.</summary>
  /// <remarks>
  /// Eventually, you should update your methods to use Sitefinity's direct implementation of DynamicModuleManager,
  /// using DynamicContent and/or DynamicContent-derived types.
  /// 
  /// OBSOLETE for use with custom Dynamic Modules - when methods use this type, they should be updated to use the Sitefinity DynamicContent model directlt
  /// </remarks>
  [Obsolete("Use Sitefinity DynamicModuleManager and Zalrivel.Sitefinity.Utils.Data.Interfaces.IDynamicModuleUtils instead")]
  public class DynamicModuleManagerWrapper : IDynamicModuleManagerWrapper
  {
    private readonly DynamicModuleManager _moduleManager;
    private readonly IDynamicModuleUtils _dynamicModuleUtils;
    /// <summary>
    /// Marked for Ninject, so container resolution uses this constructor and pairs the injected
    /// utils with the manager from GetManager().
    /// </summary>
    [Ninject.Inject]
    public DynamicModuleManagerWrapper(IDynamicModuleUtils dynamicModuleUtils)
    {
      _moduleManager = DynamicModuleManager.GetManager();
      _dynamicModuleUtils = dynamicModuleUtils;
    }
    /// <summary>
    /// Takes a caller-chosen manager and rejects null at once. It creates its own
    /// DynamicModuleUtils in place of an injected one.
    /// </summary>
    public DynamicModuleManagerWrapper(DynamicModuleManager moduleManager)
    {
      _moduleManager = moduleManager ?? throw new ArgumentNullException(nameof(moduleManager));
      _dynamicModuleUtils = new DynamicModuleUtils();
    }
    public DynamicModuleDataProvider Provider => _moduleManager.Provider;
    public ILifecycleDecorator Lifecycle => _moduleManager.Lifecycle;
    public DynamicContent GetDataItem(Type dynamicContentType, Guid id)
    {
      return _moduleManager.GetDataItem(dynamicContentType, id);
    }
    /// <summary>
    /// If GetDataItem returns null, the DynamicContentWrapper constructor throws
    /// ArgumentNullException instead of a null being returned.
    /// </summary>
    public IDynamicContentWrapper GetWrappedDataItem(Type dynamicContentType, Guid id)
    {
      return new DynamicContentWrapper(GetDataItem(dynamicContentType, id));
    }
    public IQueryable<DynamicContent> GetDataItems(Type dynamicContentType)
    {
      return _moduleManager.GetDataItems(dynamicContentType);
    }
    public DynamicContent CreateDataItem(Type dynamicContentType)
    {
      return _moduleManager.CreateDataItem(dynamicContentType);
    }
    public ILifecycleDataItem GetTemp(ILifecycleDataItem item)
    {
      return _moduleManager.Lifecycle.GetTemp(item);
    }
    public void SaveChanges()
    {
      _moduleManager.SaveChanges();
    }
    public IDynamicContentWrapper CreateWrappedDataItem(Type dynamicContentType)
    {
      return new DynamicContentWrapper(this.CreateDataItem(dynamicContentType));
    }
    /// <summary>
    /// DynamicModuleUtils returns null for an unknown id, or, with checkPublished, for a master
    /// that has no live version. The wrapper constructor then throws ArgumentNullException, so
    /// callers never get null back.
    /// </summary>
    public IDynamicContentWrapper GetDataItemMaster(Type dynamicContentType, Guid id, bool checkPublished = false)
    {
      return new DynamicContentWrapper(_dynamicModuleUtils.GetDataItemMaster(_moduleManager, dynamicContentType, id, checkPublished));
    }
    /// <summary>
    /// Likewise throws ArgumentNullException when no live version is found for the id.
    /// </summary>
    public IDynamicContentWrapper GetDataItemLive(Type dynamicContentType, Guid id)
    {
      return new DynamicContentWrapper(_dynamicModuleUtils.GetDataItemLive(_moduleManager, dynamicContentType, id));
    }
    public string ApplicationName => this.Provider.ApplicationName;
    /// <summary>
    /// Reads and writes the flag on the wrapped manager's provider, so the setting stays until
    /// something sets it back.
    /// </summary>
    public bool SuppressSecurityChecks
    {
      get
      {
        return _moduleManager.Provider.SuppressSecurityChecks;
      }
      set
      {
        _moduleManager.Provider.SuppressSecurityChecks = value;
      }
    }
    public void Publish(DynamicContent content)
    {
      _dynamicModuleUtils.Publish(_moduleManager, content);
    }
    /// <summary>
    /// Unwraps to the underlying item and publishes it the same way as the overload above.
    /// </summary>
    public void Publish(IDynamicContentWrapper content)
    {
      _dynamicModuleUtils.Publish(_moduleManager, content.DynamicContentItem);
    }
  }
}
