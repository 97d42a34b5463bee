using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using System.Web.SessionState;
using Ninject;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.Frontend;
using Telerik.Sitefinity.Services.Search;
using Zalrivel.Sitefinity.Utils.Search;

// The host stand-in keeps its state in statics, as one site does: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Zalrivel.Sitefinity.Utils.Tests
{
    /// <summary>
    /// Builds the kernel the way the example site's start does (example/Global.cs): the module
    /// loaded, the kernel registered where the library resolves it, and the search service and
    /// query builder that the host hands out.
    /// </summary>
    public static class Host
    {
        static Host()
        {
            // Under Mono, the first read of a hand-built request's path switches the process to
            // System.Web's configuration system, which throws on every read in a domain that is not
            // an ASP.NET application. Switch it once here and keep the domain on its app config.
            if (Type.GetType("Mono.Runtime") != null)
            {
                typeof(WebConfigurationManager).GetMethod("Init", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                var client = typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem");
                typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Activator.CreateInstance(client, true));
            }
        }

        public static IKernel Start()
        {
            return Start(new StandardKernel(new ZalrivelUtilsModule()));
        }

        /// <summary>Registers a kernel that already holds the library's bindings.</summary>
        public static IKernel Start(IKernel kernel)
        {
            ObjectFactory.RegisterInstance<IKernel>(kernel);
            FrontendModule.Current.DependencyResolver = kernel;
            ObjectFactory.RegisterType<ISearchService, ZalrivelAzureSearch>();
            ObjectFactory.RegisterType<IQueryBuilder, QueryBuilder>();
            return kernel;
        }

        /// <summary>
        /// Makes HttpContext.Current a request for the url, with a session, on this thread (set it
        /// back to null when done).
        /// </summary>
        public static HttpContext Request(string url = "http://127.0.0.1/")
        {
            var uri = new Uri(url);
            var context = new HttpContext(new HttpRequest("", url, uri.Query.TrimStart('?')), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test-session",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            return HttpContext.Current = context;
        }
    }
}
