/*
 * Signs the current user out of OWIN authentication for every sign-out type that the current
 * Sitefinity authentication module reports. It then redirects the response to Sitefinity's
 * sign-out endpoint.
 */
using System;
using System.Web;
using Zalrivel.Sitefinity.Utils.Users.Interfaces;
using System.Linq;
using Microsoft.Owin.Security;
using Telerik.Sitefinity.Services;
using Microsoft.Owin;
using Zalrivel.Sitefinity.Utils.Security.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Security
{
    [Obsolete("Use sitefinity api instead. This is no longer applicable after 14.3.")]
    public class UserLogout : IUserLogout
    {
        private readonly HttpContextBase _context;
        private readonly IClaimsManagerWrapper _claimsManager;

        public UserLogout(
            HttpContextBase context,
            IClaimsManagerWrapper claimsManager)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _claimsManager = claimsManager ?? throw new ArgumentNullException(nameof(claimsManager));
        }

        public void LogOut()
        {
            // The OWIN context comes from SystemManager's current request; the injected context is
            // used only for the redirect.
            IOwinContext owinContext = SystemManager.CurrentHttpContext.Request.GetOwinContext();
            string[] authTypes = _claimsManager.CurrentAuthenticationModule
                .GetSignOutAuthenticationTypes().ToArray();
            owinContext.Authentication.SignOut(
                new AuthenticationProperties() { RedirectUri = "/" },
                authTypes);
            // Response.Redirect with a URL alone also ends the response, so any code after this
            // call does not run for the request.
            _context.Response.Redirect("/Sitefinity/SignOut?sts_signout=true&redirect_uri=%20");
        }
    }
}
