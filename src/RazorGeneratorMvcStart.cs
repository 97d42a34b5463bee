/*
 * WebActivatorEx runs Start before the application starts. Start registers a view engine that
 * serves Razor views precompiled into this assembly. Physical view files win when newer only if a
 * current request exists and is local, so without a request context the precompiled views are
 * always used.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;
using Zalrivel.Sitefinity.Utils;
using WebActivatorEx;

[assembly: WebActivatorEx.PreApplicationStartMethod(typeof(RazorGeneratorMvcStart), "Start")]

namespace Zalrivel.Sitefinity.Utils
{
    public static class RazorGeneratorMvcStart
    {
        public static void Start()
        {
            var engine = new RazorGenerator.Mvc.PrecompiledMvcEngine(typeof(RazorGeneratorMvcStart).Assembly)
            {
                UsePhysicalViewsIfNewer = HttpContext.Current?.Request.IsLocal == true
            };

            // Index 0 puts this engine ahead of the default engines for every view lookup.
            ViewEngines.Engines.Insert(0, engine);

            // StartPage lookups are done by WebPages. 
            VirtualPathFactoryManager.RegisterVirtualPathFactory(engine);
        }
    }
}
