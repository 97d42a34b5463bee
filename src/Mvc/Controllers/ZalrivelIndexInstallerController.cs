/*
 * MVC widget listed in the Sitefinity toolbox that shows the injected index installer definitions
 * and runs them. Index renders the definitions through a view model; Run hands the same list to
 * the installer and reports the outcome as plain text. Both constructor arguments are required.
 */
using Zalrivel.Sitefinity.Utils.Search.Interfaces;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Telerik.Sitefinity.Mvc;

namespace Zalrivel.Sitefinity.Utils.Mvc.Controllers
{
    [ControllerToolboxItem(Name = "ZalrivelIndexInstaller", Title = "Zalrivel Index Installer", SectionName = "Zalrivel Admin Widgets")]
    public class ZalrivelIndexInstallerController : Controller
    {
        private readonly IIndexInstaller _indexInstaller;
        private readonly IList<IIndexInstallerDefinition> _definitions;

        public ZalrivelIndexInstallerController(IIndexInstaller indexInstaller, IList<IIndexInstallerDefinition> definitions)
        {
            if (indexInstaller == null)
            {
                throw new ArgumentNullException("indexInstaller");
            }

            if (definitions == null)
            {
                throw new ArgumentNullException("definitions");
            }

            _indexInstaller = indexInstaller;
            _definitions = definitions;
        }

        public ActionResult Index()
        {
            var model = new Model.ZalrivelIndexInstaller.IndexModel() { Definitions = _definitions };

            return View(model);
        }

        /// <summary>
        /// Any exception is caught and its full text, stack trace included, becomes the response
        /// body instead of an error page.
        /// </summary>
        public ActionResult Run()
        {
            try
            {
                _indexInstaller.Install(_definitions);

                // Installing does not rebuild indexes, so the message tells the user to reindex
                // the ones affected.
                return Content("The installer has finished.  You will need to reindex any affected indexes.");
            }
            catch (Exception ex)
            {
                return Content(ex.ToString());
            }
        }
    }
}
