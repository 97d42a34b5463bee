/*
 * Exposes the role manager wrapper under its own interface and adds nothing beyond the base
 * constructor.
 */
using Zalrivel.Sitefinity.Utils.Security.Interfaces;
using Telerik.Sitefinity.Security;

namespace Zalrivel.Sitefinity.Utils.Security
{
    public class AppRoleManagerWrapper : RoleManagerWrapper, IAppRoleManagerWrapper
    {
        public AppRoleManagerWrapper(RoleManager roleManager) : base(roleManager)
        {
        }
    }
}
