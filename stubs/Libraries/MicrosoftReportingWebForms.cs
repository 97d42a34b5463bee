// Stand-in for Microsoft.Reporting.WebForms (the SSRS ReportViewer control): the plain data types
// that report models name (ReportViewer, ReportDataSource, ReportParameter,
// SubreportProcessingEventArgs), with what a report model needs to hand over its data. Nothing is
// rendered.
using System;
using System.Collections.Generic;

namespace Microsoft.Reporting.WebForms
{
    public class ReportViewer
    {
    }

    public class ReportDataSource
    {
        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    public class ReportParameter
    {
        public ReportParameter(string name, params string[] values)
        {
            Name = name;
            Values = new List<string>(values);
        }

        public string Name { get; }

        public IList<string> Values { get; }
    }

    public class SubreportProcessingEventArgs : EventArgs
    {
        public SubreportProcessingEventArgs(string reportPath, IList<ReportParameter> parameters)
        {
            ReportPath = reportPath;
            Parameters = parameters;
        }

        public string ReportPath { get; }

        public IList<ReportParameter> Parameters { get; }

        public IList<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();
    }
}
