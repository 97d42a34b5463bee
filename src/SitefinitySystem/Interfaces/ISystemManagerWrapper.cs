/*
 * Read-only view of whether design mode is on and which Page is current.
 */
using System.Web.UI;

namespace Zalrivel.Sitefinity.Utils.SitefinitySystem.Interfaces
{
    [System.Obsolete("Use sitefinity manager instead.")]
    public interface ISystemManagerWrapper
    {
        bool IsDesignMode { get; }

        Page CurrentPage { get; }
    }
}
