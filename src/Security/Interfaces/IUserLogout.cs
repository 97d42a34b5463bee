/*
 * Declares a single method that logs the current user out. Its attribute directs callers to the
 * platform API instead.
 */
using Zalrivel.Sitefinity.Utils.Settings;
using Zalrivel.Sitefinity.Utils.Web.Interfaces;
using System.Web;

namespace Zalrivel.Sitefinity.Utils.Security.Interfaces
{
    [System.Obsolete("Use sitefinity api instead. This is no longer applicable after 14.3.")]
    public interface IUserLogout
    {
        void LogOut();
    }
}
