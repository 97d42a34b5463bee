// Stand-in for Microsoft.Reporting.WebForms (the SSRS ReportViewer control): the plain data types
// that report models name (ReportViewer, ReportDataSource, ReportParameter,
// SubreportProcessingEventArgs). Nothing is rendered.
using System;
using System.Collections.Generic;

namespace Microsoft.Reporting.WebForms
{
    public class ReportViewer
    {
    }

    public class ReportDataSource
    {
        public ReportDataSource()
        {
        }

        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class ReportParameter
    {
        public ReportParameter()
        {
            Values = new List<string>();
        }

        public ReportParameter(string name, string value)
            : this(name, new[] { value })
        {
        }

        public ReportParameter(string name, string[] values)
        {
            Name = name;
            Values = new List<string>(values ?? new string[0]);
        }

        public string Name { get; set; }

        public IList<string> Values { get; }
    }

    public class SubreportProcessingEventArgs : EventArgs
    {
        public SubreportProcessingEventArgs(string reportPath, IList<ReportParameter> parameters)
        {
            ReportPath = reportPath;
            Parameters = parameters ?? new List<ReportParameter>();
            DataSources = new List<ReportDataSource>();
        }

        public string ReportPath { get; }

        public IList<ReportParameter> Parameters { get; }

        public IList<ReportDataSource> DataSources { get; }
    }
}
