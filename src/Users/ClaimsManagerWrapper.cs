/*
 * Exposes the platform's static ClaimsManager through IClaimsManagerWrapper, so the current
 * authentication module, the current identity and logout can be received as an injectable
 * dependency. Every member forwards its arguments unchanged and keeps no state of its own, and the
 * class is marked obsolete in favour of using the platform manager directly.
 */
using System;
using System.Security.Claims;
using System.Web;
using Zalrivel.Sitefinity.Utils.Users.Interfaces;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Security.Claims;

namespace Zalrivel.Sitefinity.Utils.Users
{
    [Obsolete("Use sitefinity manager instead")]
    public class ClaimsManagerWrapper : IClaimsManagerWrapper
    {
        public ISitefinityClaimsAuthenticationModule CurrentAuthenticationModule
        {
            get
            {
                return ClaimsManager.CurrentAuthenticationModule;
            }
        }

        public SitefinityIdentity GetCurrentIdentity(string label = null)
        {
            return ClaimsManager.GetCurrentIdentity(label);
        }

        public void Logout(HttpContextBase context, ClaimsPrincipal principal = null)
        {
            ClaimsManager.Logout(context, principal);
        }

        public void Logout(HttpContext context = null, ClaimsPrincipal principal = null)
        {
            ClaimsManager.Logout(context, principal);
        }
    }
}
