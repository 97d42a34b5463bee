/*
 * Configures a Ninject kernel for Sitefinity work. Sitefinity managers and System.Web objects are
 * rebound to methods that fetch the current instance on each resolution. A few factory interfaces
 * get bindings. Every remaining class in this assembly is then bound to all of its interfaces in
 * transient scope. Rebind replaces any earlier binding for the same service, while the plain Bind
 * calls add one.
 */
using System;
using System.Collections.Generic;
using Zalrivel.Sitefinity.Utils.Search;
using Zalrivel.Sitefinity.Utils.SMS;
using Zalrivel.Sitefinity.Utils.Security;
using Zalrivel.Sitefinity.Utils.Security.Interfaces;
using Ninject;
using Zalrivel.Sitefinity.Utils.Taxonomy;
using Zalrivel.Sitefinity.Utils.Users;
using Ninject.Extensions.Conventions;
using Telerik.Sitefinity.Modules.Blogs;
using Telerik.Sitefinity.Modules.Comments;
using Telerik.Sitefinity.Modules.GenericContent;
using Telerik.Sitefinity.Modules.Pages;
using Telerik.Sitefinity.DynamicModules;
using System.Web;
using Telerik.Sitefinity.Services.Search;
using System.ComponentModel.Design;
using Telerik.Sitefinity.Utilities.TypeConverters;
using Telerik.Sitefinity.Modules.Events;
using Telerik.Sitefinity.RecurrentRules;
using Telerik.Sitefinity.Security;
using Telerik.Sitefinity.Modules.News;
using Telerik.Sitefinity.Scheduling;
using Telerik.Sitefinity.Taxonomies;
using Telerik.Sitefinity.Versioning;
using Telerik.Sitefinity.Publishing.Web.Services;
using Ninject.Modules;
using Zalrivel.Sitefinity.Utils.Workflow.Interfaces;
using Zalrivel.Sitefinity.Utils.Workflow;
using Zalrivel.Utils.Files.Interfaces;
using Ninject.Extensions.Factory;
using Zalrivel.Sitefinity.Utils.Search.Interfaces;
using Zalrivel.Sitefinity.Utils.SMS.Interfaces;
using System.Runtime.Versioning;
using System.Reflection;
using Ninject.Activation;
using Ninject.Activation.Strategies;
using System.Web.Configuration;

namespace Zalrivel.Sitefinity.Utils
{
    public class ZalrivelUtilsModule : NinjectModule
    {
        /// <summary>
        /// A new list is built on each read; the listed classes get no bindings from the assembly
        /// scan at the end of Load.
        /// </summary>
        private static IList<Type> Excluding
        {
            get
            {
                return new List<Type>()
                {
                    typeof(AzureSearchService),
                    typeof(ZalrivelAzureSearch),
                    typeof(QueryBuilderFactoryInstanceProvider),
                    typeof(TextSenderInstanceProvider),
                    typeof(TaxonomyRepositoryBase),
                    typeof(FlatTaxonomyRepositoryBase),
                    typeof(UserProfileRepositoryBase<>),
                    typeof(AppRoleManagerWrapper)
                };
            }
        }

        public override void Load()
        {
            // Transient scope caches nothing here, so each resolution calls the manager's static
            // GetManager again.
            Rebind<BlogsManager>().ToMethod(x => BlogsManager.GetManager()).InTransientScope();
            Rebind<ContentManager>().ToMethod(x => ContentManager.GetManager()).InTransientScope();
            Rebind<PageManager>().ToMethod(x => PageManager.GetManager()).InTransientScope();
            Rebind<DynamicModuleManager>().ToMethod(x => DynamicModuleManager.GetManager()).InTransientScope();

            Rebind<HttpResponseBase>().To<HttpResponseWrapper>();
            Rebind<HttpRequestBase>().To<HttpRequestWrapper>();
            // The search service is looked up from Sitefinity's ServiceBus each time it is
            // requested.
            Rebind<ISearchService>().ToMethod(x => Telerik.Sitefinity.Services.ServiceBus.ResolveService<ISearchService>()).InTransientScope();
            Rebind<ITypeResolutionService>().To<TypeResolutionService>().InTransientScope();
            Rebind<EventsManager>().ToMethod(x => EventsManager.GetManager()).InTransientScope();
            Rebind<RecurrenceRuleBuilder>().To<RecurrenceRuleBuilder>().InTransientScope();
            // These read HttpContext.Current at resolution time, so they work only during a
            // request.
            Rebind<HttpContext>().ToMethod(x => HttpContext.Current).InTransientScope();
            Rebind<HttpContextBase>().ToMethod(x => new HttpContextWrapper(HttpContext.Current)).InTransientScope();
            Rebind<HttpResponse>().ToMethod(x => HttpContext.Current.Response).InTransientScope();
            Rebind<HttpRequest>().ToMethod(x => HttpContext.Current.Request).InTransientScope();
            Rebind<RoleManager>().ToMethod(x => RoleManager.GetManager()).InTransientScope();
            Rebind<UserManager>().ToMethod(x => UserManager.GetManager()).InTransientScope();
            // Uses the role manager for the "AppRoles" provider; AppRoleManagerWrapper is in
            // Excluding, so the scan adds no binding from that class.
            Bind<IAppRoleManagerWrapper>().ToMethod(x => new AppRoleManagerWrapper(RoleManager.GetManager("AppRoles"))).InTransientScope();
            Rebind<UserProfileManager>().ToMethod(x => UserProfileManager.GetManager()).InTransientScope();
            Rebind<NewsManager>().ToMethod(x => NewsManager.GetManager()).InTransientScope();
            // No scope is given, so Ninject's default transient scope applies.
            Rebind<SchedulingManager>().ToMethod(x => SchedulingManager.GetManager());
            Rebind<TaxonomyManager>().ToMethod(x => TaxonomyManager.GetManager()).InTransientScope();
            Rebind<VersionManager>().ToMethod(x => VersionManager.GetManager()).InTransientScope();
            // Resolving IKernel returns this module's own kernel.
            Rebind<IKernel>().ToMethod(x => Kernel).InTransientScope();
            Rebind<HttpSessionStateBase>().ToMethod(x => new HttpSessionStateWrapper(HttpContext.Current.Session)).InTransientScope();
            Rebind<HttpServerUtilityBase>().ToMethod(x => new HttpServerUtilityWrapper(HttpContext.Current.Server)).InTransientScope();
            Rebind<IPublishingAdminService>().To<PublishingAdminService>();

            // ToFactory generates the factory implementation; the next two factories supply their
            // own instance providers instead of the default one.
            Bind<IEmbeddedResourceFactory>().ToFactory();
            Bind<IQueryBuilderFactory>().ToFactory(() => new QueryBuilderFactoryInstanceProvider());
            Bind<AppDomain>().ToMethod(x => AppDomain.CurrentDomain);
            Bind<ITextSenderFactory>().ToFactory(() => new TextSenderInstanceProvider());
            // The index installer widget gets the definitions that the loader finds.
            Bind<Mvc.Controllers.ZalrivelIndexInstallerController>().ToSelf().WithConstructorArgument("definitions", x => x.Kernel.Get<IIndexInstallerDefinitionLoader>().GetAllDefinitions());
            // Scans only this assembly; a scanned class implementing an interface bound by hand
            // above would add a second binding for it, so such classes belong in Excluding.
            Kernel.Bind(from => from
                .From(Assembly.GetExecutingAssembly())
                .SelectAllClasses()
                .Excluding(Excluding)
                .BindAllInterfaces()
                .Configure(config => config.InTransientScope()));
        }
    }
}
