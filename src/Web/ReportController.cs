/*
 * Base MVC controller that builds the report viewer page URL, passing the model as URL-encoded
 * JSON together with its URL-encoded TypeName.
 */
using Newtonsoft.Json;
using System.Web;
using System.Web.Mvc;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public abstract class ReportController : Controller
    {
        protected virtual string GetReportUrl(ReportModelBase model)
        {
            var modelData = JsonConvert.SerializeObject(model);

            return VirtualPathUtility.ToAbsolute($"~/Reports/ReportViewer.aspx?Parameters={HttpUtility.UrlEncode(modelData)}&ModelType={HttpUtility.UrlEncode(model.TypeName)}");
        }
    }
}
