// Stand-in for Microsoft's ReportViewer for WebForms (Microsoft.Reporting.WebForms), which NuGet does not serve:
// the report on the report server that a ReportViewer shows.
using System;
using System.Collections.Generic;

namespace Microsoft.Reporting.WebForms
{
    public class ServerReport
    {
        private readonly List<ReportParameter> parameters = new List<ReportParameter>();

        public Uri ReportServerUrl { get; set; }

        public string ReportPath { get; set; }

        public IReportServerCredentials ReportServerCredentials { get; set; }

        internal IEnumerable<ReportParameter> Parameters
        {
            get { return parameters; }
        }

        /// <summary>
        /// This stub only keeps the parameters, a new one replacing any of the same name.
        /// ReportViewer's ServerReport hands them to the report server.
        /// </summary>
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (var parameter in parameters)
            {
                this.parameters.RemoveAll(p => p.Name == parameter.Name);
                this.parameters.Add(parameter);
            }
        }
    }
}
