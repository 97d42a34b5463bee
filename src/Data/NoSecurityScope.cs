/*
 * Turns off provider security checks for the life of a using block and turns them back on in
 * Dispose. With a manager, only that manager's provider is switched. Without one, the default
 * providers of several managers are switched, along with the role provider named AppRoles. Dispose
 * takes the same branch as the constructor, because _manager stays null only after the
 * parameterless constructor.
 */
using System;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.DynamicModules;
using Telerik.Sitefinity.Modules.Libraries;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Data;
namespace Zalrivel.Sitefinity.Utils.Data
{
  public class NoSecurityScope : IDisposable
  {
    private readonly DynamicModuleManager _manager = null;
    public NoSecurityScope(DynamicModuleManager manager)
    {
      _manager = manager;
      _manager.Provider.SuppressSecurityChecks = true;
    }
    public NoSecurityScope()
    {
      UserManager.GetManager().Provider.SuppressSecurityChecks = true;
      DynamicModuleManager.GetManager().Provider.SuppressSecurityChecks = true;
      RoleManager.GetManager().Provider.SuppressSecurityChecks = true;
      RoleManager.GetManager("AppRoles").Provider.SuppressSecurityChecks = true;
      PageManager.GetManager().Provider.SuppressSecurityChecks = true;
      UserProfileManager.GetManager().Provider.SuppressSecurityChecks = true;
      LibrariesManager.GetManager().Provider.SuppressSecurityChecks = true;
    }
    /// <summary>
    /// Sets the flags to false rather than restoring saved values. Disposing an inner scope
    /// therefore turns checks back on even while an outer scope is still open.
    /// </summary>
    public void Dispose()
    {
      if (_manager != null)
      {
        _manager.Provider.SuppressSecurityChecks = false;
      }
      else
      {
        UserManager.GetManager().Provider.SuppressSecurityChecks = false;
        DynamicModuleManager.GetManager().Provider.SuppressSecurityChecks = false;
        RoleManager.GetManager().Provider.SuppressSecurityChecks = false;
        RoleManager.GetManager("AppRoles").Provider.SuppressSecurityChecks = false;
        PageManager.GetManager().Provider.SuppressSecurityChecks = false;
        UserProfileManager.GetManager().Provider.SuppressSecurityChecks = false;
        LibrariesManager.GetManager().Provider.SuppressSecurityChecks = false;
      }
    }
  }
}
