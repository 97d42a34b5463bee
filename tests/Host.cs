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
    /// Builds the kernel the way the example site's start does: the module loaded, the kernel
    /// registered where the library resolves it, and the search service and query builder that
    /// the host hands out.
    /// </summary>
    public static class Host
    {
        public static IKernel Start()
        {
            var kernel = new StandardKernel(new ZalrivelUtilsModule());
            ObjectFactory.RegisterInstance<IKernel>(kernel);
            FrontendModule.Current.DependencyResolver = kernel;
            ObjectFactory.RegisterType<ISearchService, ZalrivelAzureSearch>();
            ObjectFactory.RegisterType<IQueryBuilder, QueryBuilder>();
            return kernel;
        }
    }
}
