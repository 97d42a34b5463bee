/*
 * Factory that creates an IEmbeddedResource for a named resource within a given assembly.
 */
using System.Reflection;
using Zalrivel.Sitefinity.Utils.Files.Interfaces;

namespace Zalrivel.Utils.Files.Interfaces
{
    public interface IEmbeddedResourceFactory
    {
        IEmbeddedResource CreateEmbeddedResource(Assembly assembly, string resourceName);
    }
}
