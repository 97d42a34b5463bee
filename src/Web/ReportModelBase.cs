/*
 * Base class for report models. It carries the report path, data source name, sub-report flag and
 * viewer, and exposes virtual hooks that a subclass overrides to supply data sources, parameters
 * and sub-report handling. TypeName and the ShouldSerialize methods control what appears when the
 * model is written as JSON.
 */
using Microsoft.Reporting.WebForms;
using System.Collections.Generic;

namespace Zalrivel.Sitefinity.Utils.Web
{
    public abstract class ReportModelBase
    {
        public string ReportPath { get; set; }

        public string DataSourceName { get; set; }

        public bool HasSubReport { get; set; }

        public ReportViewer ReportViewer { get; set; }

        public string TypeName
        {
            get
            {
                // The type's full name, a comma, then the assembly's full display name together
                // form an assembly-qualified name that Type.GetType can resolve.
                var type = this.GetType();
                return type.FullName + "," + type.Assembly.FullName;
            }
        }

        public virtual ReportDataSource GetDataSource()
        {
            return null;
        }

        public virtual IList<ReportDataSource> GetMultipleDataSources()
        {
            return new List<ReportDataSource>();
        }

        public virtual List<ReportParameter> GetReportParameters()
        {
            return new List<ReportParameter>();
        }

        /// <summary>
        /// Json.NET calls ShouldSerialize{Property} methods by name. Returning false keeps this
        /// property and the four below out of the JSON, so only subclass properties are serialized.
        /// </summary>
        public bool ShouldSerializeTypeName()
        {
            return false;
        }

        public bool ShouldSerializeReportViewer()
        {
            return false;
        }

        public bool ShouldSerializeReportPath()
        {
            return false;
        }

        public bool ShouldSerializeDataSourceName()
        {
            return false;
        }

        public bool ShouldSerializeHasSubReport()
        {
            return false;
        }

        /// <summary>
        /// Empty by default; its signature matches the LocalReport.SubreportProcessing event.
        /// </summary>
        public virtual void SubreportProcessingHandler(object sender, SubreportProcessingEventArgs e)
        {

        }
    }
}
