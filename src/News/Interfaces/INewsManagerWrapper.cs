/*
 * Single member that takes an ILifecycleDataItem and returns an ILifecycleDataItem through
 * GetTemp.
 */
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Lifecycle;

namespace Zalrivel.Sitefinity.Utils.News.Interfaces
{
    public interface INewsManagerWrapper
    {
        ILifecycleDataItem GetTemp(ILifecycleDataItem item);
    }
}
