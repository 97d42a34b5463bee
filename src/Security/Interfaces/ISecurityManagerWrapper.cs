/*
 * Declares the contract for signing a user in against a named membership provider and signing out.
 * Both login overloads report the outcome as a UserLoggingReason.
 */
using System.Web.Security;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.Sitefinity.Utils.Security.Interfaces
{
    [System.Obsolete("Use sitefinity manager instead")]
    public interface ISecurityManagerWrapper
    {
        /// <summary>
        /// The out parameter also hands back the User; the next overload returns only the reason.
        /// </summary>
        UserLoggingReason AuthenticateUser(string membershipProviderName, string userName, string password,
                                            bool persistent, out User user);

        UserLoggingReason AuthenticateUser(string membershipProviderName, string userName, string password, bool persistent);

        void Logout();
    }
}
