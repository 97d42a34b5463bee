/*
 * Returns the current ISite through one method, behind an interface.
 */
using Telerik.Sitefinity.Multisite;

namespace Zalrivel.Sitefinity.Utils.Multisite.Interfaces
{
    public interface ICurrentSiteFinder
    {
        ISite FindCurrentSite();
    }
}
