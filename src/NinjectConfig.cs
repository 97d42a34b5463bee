/*
 * Registers this library's services on a Ninject kernel. The registrations cover Sitefinity
 * managers, ASP.NET request objects, Razor, the search service, and two generated factories. It
 * then binds every class in this assembly to all of its interfaces, except the listed exclusions.
 * Most bindings are transient and resolve their target at injection time. The dynamic module
 * manager is the exception: it is cached per request in the HttpContext item bag, so injections
 * within one request share a single instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;
using System.Web;
using Zalrivel.Sitefinity.Utils.Search;
using Zalrivel.Sitefinity.Utils.Search.Interfaces;
using Ninject;
using Ninject.Activation;
using Ninject.Extensions.Conventions;
using Ninject.Extensions.Factory;
using RazorEngine;
using RazorEngine.Templating;
using Telerik.Sitefinity.DynamicModules;
using Telerik.Sitefinity.Modules.Blogs;
using Telerik.Sitefinity.Modules.Events;
using Telerik.Sitefinity.Modules.News;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.Publishing.Web.Services;
using Telerik.Sitefinity.RecurrentRules;
using Telerik.Sitefinity.Scheduling;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Services;
using Telerik.Sitefinity.Services.Search;
using Telerik.Sitefinity.Versioning;
using Telerik.Sitefinity.Taxonomies;
using Telerik.Sitefinity.Utilities.TypeConverters;

namespace Zalrivel.Sitefinity.Utils
{
    public static class NinjectConfig
    {
        /// <summary>
        /// Types kept out of the assembly scan. QueryBuilderFactoryInstanceProvider is passed
        /// explicitly to the IQueryBuilderFactory factory instead. Each read builds a new list.
        /// </summary>
        private static IList<Type> Excluding
        {
            get
            {
                return new List<Type>
                {
                    typeof(AzureSearchService),
                    typeof(ZalrivelAzureSearch), typeof(QueryBuilderFactoryInstanceProvider), typeof(SMS.TextSenderInstanceProvider)
                };
            }
        }

        /// <summary>
        /// Rebind replaces any earlier binding for those services. The later Bind calls add
        /// bindings instead, so a second call on the same kernel would leave two bindings for those
        /// services, and resolving them would fail.
        /// </summary>
        public static void UseZalrivelSitefinityUtils(this IKernel kernel)
        {
            kernel.Rebind<BlogsManager>().ToMethod(x => BlogsManager.GetManager()).InTransientScope();
            kernel.Rebind<PageManager>().ToMethod(x => PageManager.GetManager()).InTransientScope();
            // Unlike the other managers, this one is not created on every resolution.
            // GetModuleManager reuses one instance for the current request.
            kernel.Rebind<DynamicModuleManager>().ToMethod(x => GetModuleManager(x)).InTransientScope();
            kernel.Rebind<ISearchService>().ToMethod(x => ServiceBus.ResolveService<ISearchService>()).InTransientScope();
            kernel.Rebind<ITypeResolutionService>().To<TypeResolutionService>().InTransientScope();
            kernel.Rebind<EventsManager>().ToMethod(x => EventsManager.GetManager()).InTransientScope();
            kernel.Rebind<RecurrenceRuleBuilder>().To<RecurrenceRuleBuilder>().InTransientScope();
            // This binding and those for HttpContextBase, HttpResponse, HttpRequest, session and
            // server all read HttpContext.Current on each resolution. Outside a request that is
            // null, so resolving them fails there.
            kernel.Rebind<HttpContext>().ToMethod(x => HttpContext.Current).InTransientScope();
            kernel.Rebind<HttpContextBase>().ToMethod(x => new HttpContextWrapper(HttpContext.Current)).InTransientScope();
            kernel.Rebind<HttpResponse>().ToMethod(x => HttpContext.Current.Response).InTransientScope();
            kernel.Rebind<HttpRequest>().ToMethod(x => HttpContext.Current.Request).InTransientScope();
            kernel.Rebind<RoleManager>().ToMethod(x => RoleManager.GetManager()).InTransientScope();
            kernel.Rebind<UserManager>().ToMethod(x => UserManager.GetManager()).InTransientScope();
            kernel.Rebind<UserProfileManager>().ToMethod(x => UserProfileManager.GetManager()).InTransientScope();
            kernel.Rebind<NewsManager>().ToMethod(x => NewsManager.GetManager()).InTransientScope();
            kernel.Rebind<SchedulingManager>().ToMethod(x => SchedulingManager.GetManager());
            kernel.Rebind<TaxonomyManager>().ToMethod(x => TaxonomyManager.GetManager()).InTransientScope();
            kernel.Rebind<VersionManager>().ToMethod(x => VersionManager.GetManager()).InTransientScope();
            // Consumers that ask for IKernel receive this same configured kernel, not a new one.
            kernel.Rebind<IKernel>().ToMethod(x => kernel).InTransientScope();
            kernel.Rebind<IRazorEngineService>().ToMethod(x => Engine.Razor).InTransientScope();
            kernel.Rebind<HttpSessionStateBase>().ToMethod(x => new HttpSessionStateWrapper(HttpContext.Current.Session)).InTransientScope();
            kernel.Rebind<HttpServerUtilityBase>().ToMethod(x => new HttpServerUtilityWrapper(HttpContext.Current.Server)).InTransientScope();
            kernel.Rebind<IPublishingAdminService>().To<PublishingAdminService>();


            // Required to make stuff like IEmbeddedResourceFactory injectable
            kernel
                .Bind<Zalrivel.Utils.Files.Interfaces.IEmbeddedResourceFactory>()
                .ToFactory();

            // Required for a certain service to inject properly
            kernel
                .Bind<IQueryBuilderFactory>()
                .ToFactory(() => new QueryBuilderFactoryInstanceProvider());

            // Hands out the running domain rather than constructing an AppDomain.
            kernel
                .Bind<AppDomain>().ToMethod(x => AppDomain.CurrentDomain);

            // The index installer widget gets the definitions that the loader finds.
            kernel.Bind<Mvc.Controllers.ZalrivelIndexInstallerController>().ToSelf().WithConstructorArgument("definitions", x => x.Kernel.Get<IIndexInstallerDefinitionLoader>().GetAllDefinitions());

            // Bind anything known
            kernel.Bind(x => x
                .From(Assembly.GetExecutingAssembly())
                .SelectAllClasses()
                .Excluding(Excluding)
                .BindAllInterfaces()
                .Configure(config => config.InTransientScope()));
        }

        /// <summary>
        /// Resolves HttpContext through the kernel, so it relies on the binding above and fails
        /// when there is no current request.
        /// </summary>
        private static DynamicModuleManager GetModuleManager(IContext x)
        {
            HttpContext context = x.Kernel.Get<HttpContext>();
            const string key = "Zalrivel_DMM";
            // The check also fails when the key is missing (null) or holds another type. Either
            // way, a fresh manager replaces the stored value.
            if (!(context.Items[key] is DynamicModuleManager manager))
            {
                // Storing the manager under the key means later calls in the same request return
                // this instance. For example, two injections in one request get the same manager,
                // while a new request starts with an empty Items collection.
                context.Items[key] = manager = DynamicModuleManager.GetManager();
            }
            return manager;
        }
    }
}
