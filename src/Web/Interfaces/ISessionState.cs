/*
 * Typed session-state storage, set and read by string key.
 */
namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    public interface ISessionState
    {
        void Set<T>(string key, T obj);

        T Get<T>(string key);
    }
}
