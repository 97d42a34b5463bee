using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Ninject;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.Frontend;
using Telerik.Sitefinity.Services.Search;
using Zalrivel.Sitefinity.Utils;
using Zalrivel.Sitefinity.Utils.Search;

namespace Zalrivel.Example
{
    /// <summary>
    /// The site's start, the host's part only: the library's module in a Ninject kernel, the kernel
    /// registered where the library looks it up, the search service and query builder the host
    /// hands out, MVC controllers built by the kernel and a default route. tests/Host.cs does the
    /// same for the tests.
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start()
        {
            // The host runs the assemblies' WebActivatorEx start methods (the library's view engine).
            WebActivatorEx.ActivationManager.Run();

            var kernel = new StandardKernel(new ZalrivelUtilsModule());
            ObjectFactory.RegisterInstance<IKernel>(kernel);
            FrontendModule.Current.DependencyResolver = kernel;
            ObjectFactory.RegisterType<ISearchService, ZalrivelAzureSearch>();
            ObjectFactory.RegisterType<IQueryBuilder, QueryBuilder>();

            ControllerBuilder.Current.SetControllerFactory(new KernelControllerFactory(kernel));
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}",
                new { controller = "ZalrivelIndexInstaller", action = "Index" });
        }
    }

    /// <summary>MVC's controller lookup, with each controller created by the kernel.</summary>
    public class KernelControllerFactory : DefaultControllerFactory
    {
        private readonly IKernel _kernel;

        public KernelControllerFactory(IKernel kernel)
        {
            _kernel = kernel;
        }

        protected override IController GetControllerInstance(RequestContext requestContext, Type controllerType)
        {
            return controllerType == null
                ? base.GetControllerInstance(requestContext, controllerType)
                : (IController)_kernel.Get(controllerType);
        }
    }
}
