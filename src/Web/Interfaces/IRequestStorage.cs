/*
 * Typed per-request storage, read and written by string key.
 */
using System.Web;

namespace Zalrivel.Sitefinity.Utils.Web.Interfaces
{
    public interface IRequestStorage
    {
        T Get<T>(string key);

        void Set<T>(string key, T obj);
    }
}
