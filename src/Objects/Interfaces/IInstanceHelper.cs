/*
 * Returns an instance typed as the caller's T, given a class path string.
 */
namespace Zalrivel.Sitefinity.Utils.Objects.Interfaces
{
    public interface IInstanceHelper
    {
        T GetInstance<T>(string classPath);
    }
}
