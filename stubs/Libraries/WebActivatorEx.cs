// Stand-in for WebActivatorEx: the [assembly: PreApplicationStartMethod(typeof(T), "Start")]
// attribute and ActivationManager.Run(), which the site host calls at start-up. Run looks at the
// assemblies loaded in the current AppDomain and, in a web application, the .dll files of its bin
// folder, and calls each attributed static method once (later Run calls skip methods already
// called).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Web;

namespace WebActivatorEx
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class PreApplicationStartMethodAttribute : Attribute
    {
        public PreApplicationStartMethodAttribute(Type type, string methodName)
        {
            Type = type ?? throw new ArgumentNullException(nameof(type));
            MethodName = methodName ?? throw new ArgumentNullException(nameof(methodName));
        }

        public Type Type { get; }

        public string MethodName { get; }

        /// <summary>
        /// Calls the parameterless static method MethodName of Type.
        /// </summary>
        public void InvokeMethod()
        {
            MethodInfo method = Type.GetMethod(
                MethodName,
                BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
                null,
                Type.EmptyTypes,
                null);
            if (method == null)
            {
                throw new MissingMethodException(Type.FullName, MethodName);
            }

            try
            {
                method.Invoke(null, null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public static class ActivationManager
    {
        private static readonly object _lock = new object();
        private static readonly HashSet<string> _invoked = new HashSet<string>();

        /// <summary>
        /// Calls every PreApplicationStartMethod not called yet, assembly by assembly in load order.
        /// </summary>
        public static void Run()
        {
            lock (_lock)
            {
                foreach (Assembly assembly in GetAssemblies())
                {
                    foreach (var attribute in GetAttributes(assembly))
                    {
                        string key = attribute.Type.AssemblyQualifiedName + "::" + attribute.MethodName;
                        if (_invoked.Add(key))
                        {
                            attribute.InvokeMethod();
                        }
                    }
                }
            }
        }

        private static IEnumerable<PreApplicationStartMethodAttribute> GetAttributes(Assembly assembly)
        {
            try
            {
                return assembly.GetCustomAttributes(typeof(PreApplicationStartMethodAttribute), false)
                    .Cast<PreApplicationStartMethodAttribute>()
                    .ToList();
            }
            catch (Exception e) when (e is TypeLoadException || e is FileNotFoundException || e is FileLoadException)
            {
                // An assembly whose attributes cannot be read has none for us.
                return Enumerable.Empty<PreApplicationStartMethodAttribute>();
            }
        }

        private static IEnumerable<Assembly> GetAssemblies()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .ToList();
            var loadedNames = new HashSet<string>(assemblies.Select(a => a.FullName));

            foreach (string file in GetBinFiles())
            {
                try
                {
                    AssemblyName name = AssemblyName.GetAssemblyName(file);
                    if (loadedNames.Add(name.FullName))
                    {
                        assemblies.Add(Assembly.Load(name));
                    }
                }
                catch (Exception e) when (e is BadImageFormatException || e is FileLoadException || e is FileNotFoundException)
                {
                    // Not a loadable .NET assembly (a native library, for instance).
                }
            }
            return assemblies;
        }

        private static IEnumerable<string> GetBinFiles()
        {
            string binDirectory = null;
            try
            {
                binDirectory = HttpRuntime.BinDirectory;
            }
            catch (Exception)
            {
                // Outside a web application there is no bin folder to look at.
            }

            if (string.IsNullOrEmpty(binDirectory) || !Directory.Exists(binDirectory))
            {
                return Enumerable.Empty<string>();
            }
            return Directory.GetFiles(binDirectory, "*.dll");
        }
    }
}
