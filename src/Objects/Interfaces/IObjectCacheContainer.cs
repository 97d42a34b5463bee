/*
 * String-keyed object store with add, get, and an add-and-get that takes a factory for creating
 * the item.
 */
namespace Zalrivel.Sitefinity.Utils.Objects.Interfaces
{
    public interface IObjectCacheContainer
    {
        void AddItem(string key, object item);
        object GetItem(string key);
        object AddAndGet(string key, System.Func<object> createItem);
    }
}
