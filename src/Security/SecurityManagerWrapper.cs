using System;
using System.Linq;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Claims;
using Telerik.Sitefinity.Security.Model;
using Zalrivel.Sitefinity.Utils.Security.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Security
{
    /// <summary>
    /// Forwards to the static SecurityManager methods; the stored instance is never used by these
    /// members.
    /// </summary>
    [Obsolete("Use sitefinity manager instead")]
    public class SecurityManagerWrapper : ISecurityManagerWrapper
    {
        private readonly SecurityManager _securityManager;

        public SecurityManagerWrapper(SecurityManager securityManager)
        {
            _securityManager = securityManager ?? throw new ArgumentNullException("securityManager");
        }

        /// <summary>
        /// Calls the AuthenticateUser method on the SecurityManager class.
        /// </summary>
        /// <param name="membershipProviderName">Name of the membership provider</param>
        /// <param name="userName">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="persistent">if set to <c>true</c> [persistent].</param>
        /// <param name="user">The user.</param>
        public UserLoggingReason AuthenticateUser(string membershipProviderName, string userName, string password, bool persistent, out User user)
        {
            // user is set by the platform call; check the returned reason before using it.
            return SecurityManager.AuthenticateUser(membershipProviderName, userName, password, persistent, out user);
        }

        /// <summary>
        /// Calls the AuthenticateUser method on the SecurityManager class.
        /// </summary>
        /// <param name="membershipProviderName">Name of the membership provider</param>
        /// <param name="userName">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="persistent">if set to <c>true</c> [persistent].</param>
        public UserLoggingReason AuthenticateUser(string membershipProviderName, string userName, string password, bool persistent)
        {
            return SecurityManager.AuthenticateUser(membershipProviderName, userName, password, persistent);
        }

        /// <summary>
        /// Calls the logout method from the SecurityManager
        /// </summary>
        public void Logout()
        {
            // Static logout, unrelated to the injected manager instance.
            SecurityManager.Logout();
        }

    }
}
