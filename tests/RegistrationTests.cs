/*
 * Checks that every service the library binds can be resolved, once with the Ninject module loaded
 * into a kernel and once with the kernel extension. A kernel subclass records each binding's
 * service type as it is added; the test drops types not meant to be resolved alone, and Resolve
 * turns each remaining service into a failure message or null. Host.Request is called before
 * resolving, and HttpContext.Current is cleared in finally so later tests do not see that request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using Ninject;
using Ninject.Parameters;
using Ninject.Planning.Bindings;
using Telerik.Sitefinity.DesignerToolbox;
using Telerik.Sitefinity.Services.Search.Data;
using Xunit;
using Zalrivel.Sitefinity.Utils.Files.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Tests
{
    public class RegistrationTests
    {
        /// <summary>A kernel that notes the service of every binding made on it after its own start.</summary>
        private class RecordingKernel : StandardKernel
        {
            /// <summary>
            /// A set, so a service bound several times is recorded and checked once.
            /// </summary>
            public HashSet<Type> Services;

            public RecordingKernel()
            {
                Services = new HashSet<Type>();
            }

            public override void AddBinding(IBinding binding)
            {
                // AddBinding can run from the base constructor before this constructor assigns the
                // set; the ?. skips those calls, so only bindings made afterwards are recorded.
                Services?.Add(binding.Service);
                base.AddBinding(binding);
            }
        }

        /// <summary>What the host or a factory passes to the services built with arguments.</summary>
        private static readonly Dictionary<Type, IParameter[]> Arguments = new Dictionary<Type, IParameter[]>
        {
            [typeof(IToolboxFilter)] = new IParameter[] { new ConstructorArgument("next", (object)null) },
            [typeof(IEmbeddedResource)] = new IParameter[] { new ConstructorArgument("assembly", typeof(Host).Assembly), new ConstructorArgument("resourceName", "x") }
        };

        [Fact]
        public void EveryBoundServiceResolves_ViaModuleAndViaExtension()
        {
            var viaModule = new RecordingKernel();
            viaModule.Load(new ZalrivelUtilsModule());
            // Host.Start is given the module kernel, while the second kernel is configured only
            // through the extension method.
            Host.Start(viaModule);
            var viaExtension = new RecordingKernel();
            viaExtension.UseZalrivelSitefinityUtils();
            // Concrete public library classes, used below to tell framework interfaces bound only
            // through a library class from services the library binds on purpose.
            var libraryClasses = typeof(ZalrivelUtilsModule).Assembly.GetExportedTypes().Where(x => x.IsClass && !x.IsAbstract).ToList();

            Host.Request();
            try
            {
                foreach (var kernel in new[] { viaModule, viaExtension })
                {
                    // Left out: open generics, result sets (the search service builds them from a
                    // response) and the framework interfaces that the scan binds only because a
                    // library class implements them (IDisposable, ISerializable, IController...).
                    var failures = kernel.Services
                        .Where(x => !x.ContainsGenericParameters && x != typeof(IResultSet)
                            && !(x.IsInterface && (x.Namespace.StartsWith("System") || x.Namespace.StartsWith("Castle")) && libraryClasses.Any(x.IsAssignableFrom)))
                        .Select(x => Resolve(kernel, x))
                        .Where(x => x != null)
                        .ToList();
                    // More than 100 services guards against an empty recording, which would pass
                    // the failure check with nothing checked.
                    Assert.True(kernel.Services.Count > 100, "services bound: " + kernel.Services.Count);
                    // All messages are joined so one run lists every service that failed, not just
                    // the first.
                    Assert.True(failures.Count == 0, string.Join("\n", failures));
                }
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        /// <summary>
        /// Returns null when every binding of the service builds a non-null instance, else a
        /// one-line message; services listed in Arguments get their constructor arguments, the
        /// others an empty array.
        /// </summary>
        private static string Resolve(IKernel kernel, Type service)
        {
            Arguments.TryGetValue(service, out var arguments);
            try
            {
                // GetAll builds every binding of the service, so a service bound more than once is
                // checked in each binding.
                return kernel.GetAll(service, arguments ?? new IParameter[0]).Any(x => x == null) ? service + ": null" : null;
            }
            catch (Exception e)
            {
                // GetBaseException gives the innermost cause and only its first line is kept, so
                // the joined report stays one line per service.
                return service + ": " + e.GetBaseException().Message.Split('\n')[0];
            }
        }
    }
}
