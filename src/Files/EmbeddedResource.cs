/*
 * Reads a named manifest resource of an assembly as text: the constructor stores both values and
 * rejects nulls, and each GetString call opens the resource stream anew and reads it to the end.
 */
using System;
using System.IO;
using System.Reflection;
using Zalrivel.Sitefinity.Utils.Files.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Files
{
    /// <summary>
    /// Reads one manifest resource of an assembly; made by IEmbeddedResourceFactory.
    /// </summary>
    public class EmbeddedResource : IEmbeddedResource
    {
        private readonly Assembly _assembly;
        private readonly string _resourceName;

        public EmbeddedResource(Assembly assembly, string resourceName)
        {
            _assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));
            _resourceName = resourceName ?? throw new ArgumentNullException(nameof(resourceName));
        }

        public string GetString()
        {
            using (var stream = _assembly.GetManifestResourceStream(_resourceName))
            {
                // GetManifestResourceStream returns null rather than throwing when the assembly
                // has no resource by this name, so this check turns that case into a
                // FileNotFoundException.
                if (stream == null)
                {
                    throw new FileNotFoundException("Embedded resource not found: " + _resourceName);
                }
                // StreamReader decodes as UTF-8 unless a byte-order mark says otherwise.
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
