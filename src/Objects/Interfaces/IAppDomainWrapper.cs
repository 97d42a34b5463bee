/*
 * Single method returning an Assembly array, so callers receive assemblies through an injected
 * dependency.
 */
using System.Reflection;

namespace Zalrivel.Sitefinity.Utils.Objects.Interfaces
{
    public interface IAppDomainWrapper
    {
        Assembly[] GetAssemblies();
    }
}
