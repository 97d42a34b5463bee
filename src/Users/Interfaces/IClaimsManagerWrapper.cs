/*
 * Handles claims-based sign-out and reads the current Sitefinity identity and authentication
 * module.
 */
using System.Security.Claims;
using System.Web;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Claims;

namespace Zalrivel.Sitefinity.Utils.Users.Interfaces
{
    [System.Obsolete("Use sitefinity manager instead")]
    public interface IClaimsManagerWrapper
    {
        void Logout(HttpContextBase context, ClaimsPrincipal principal = null);

        /// <summary>
        /// Here both context and principal default to null. The HttpContextBase overload requires a
        /// context.
        /// </summary>
        void Logout(HttpContext context = null, ClaimsPrincipal principal = null);

        SitefinityIdentity GetCurrentIdentity(string label = null);

        ISitefinityClaimsAuthenticationModule CurrentAuthenticationModule { get; }
    }
}
