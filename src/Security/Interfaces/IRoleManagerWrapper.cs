/*
 * Role administration over Sitefinity security: look up, create and delete roles, and add, test or
 * remove user membership, committing through SaveChanges.
 */
using System;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.Sitefinity.Utils.Security.Interfaces
{
    [System.Obsolete("Use sitefinity manager instead")]
    public interface IRoleManagerWrapper
    {
        bool RoleExists(string roleName);
        Role GetRole(string roleName);
        void AddUserToRole(User user, Role role);
        Role CreateRole(Guid id, string roleName);
        Role CreateRole(string roleName);
        void Delete(Role item);
        Role GetRole(Guid id);
        /// <summary>
        /// Membership is tested against a user id, with the role given either by name or by id.
        /// </summary>
        bool IsUserInRole(Guid userId, string roleName);
        bool IsUserInRole(Guid userId, Guid roleId);
        void RemoveUserFromRole(Guid userId, Role role);
        void RemoveUserFromRole(User user, Role role);
        void SaveChanges();
    }
}
