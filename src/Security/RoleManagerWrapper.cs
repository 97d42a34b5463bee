/*
 * Forwards each role operation unchanged to the single RoleManager given to the constructor, so
 * callers can depend on IRoleManagerWrapper instead of the Sitefinity type.
 */
using System;
using Zalrivel.Sitefinity.Utils.Security.Interfaces;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.Sitefinity.Utils.Security
{
    [Obsolete("Use sitefinity manager instead")]
    public class RoleManagerWrapper : IRoleManagerWrapper
    {
        private readonly RoleManager _roleManager;

        /// <summary>
        /// The manager is stored without a null check, so a null argument shows up only as a
        /// NullReferenceException on the first method call.
        /// </summary>
        public RoleManagerWrapper(RoleManager roleManager)
        {
            _roleManager = roleManager;
        }

        public void AddUserToRole(User user, Role role)
        {
            _roleManager.AddUserToRole(user, role);
        }

        /// <summary>
        /// The caller picks the new role's id here; the name-only overload leaves the id to the
        /// manager.
        /// </summary>
        public Role CreateRole(Guid id, string roleName)
        {
            return _roleManager.CreateRole(id, roleName);
        }

        public Role CreateRole(string roleName)
        {
            return _roleManager.CreateRole(roleName);
        }

        public void Delete(Role item)
        {
            _roleManager.Delete(item);
        }

        public Role GetRole(string roleName)
        {
            return _roleManager.GetRole(roleName);
        }

        public Role GetRole(Guid id)
        {
            return _roleManager.GetRole(id);
        }

        public bool IsUserInRole(Guid userId, string roleName)
        {
            return _roleManager.IsUserInRole(userId, roleName);
        }

        public bool IsUserInRole(Guid userId, Guid roleId)
        {
            return _roleManager.IsUserInRole(userId, roleId);
        }

        /// <summary>
        /// Takes a user id, while the overload below takes a User object; both remove the same
        /// membership through the manager.
        /// </summary>
        public void RemoveUserFromRole(Guid userId, Role role)
        {
            _roleManager.RemoveUserFromRole(userId, role);
        }

        public void RemoveUserFromRole(User user, Role role)
        {
            _roleManager.RemoveUserFromRole(user, role);
        }

        public bool RoleExists(string roleName)
        {
            return _roleManager.RoleExists(roleName);
        }

        /// <summary>
        /// Persists the creations, deletions and membership changes made through this wrapper,
        /// because they all go to the one shared manager.
        /// </summary>
        public void SaveChanges()
        {
            _roleManager.SaveChanges();
        }
    }
}
