// Stand-in for Microsoft's ReportViewer for WebForms (Microsoft.Reporting.WebForms), which NuGet does not serve:
// a named report parameter and its values.
using System.Collections.Specialized;

namespace Microsoft.Reporting.WebForms
{
    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Values = new StringCollection();
            Values.Add(value);
        }

        public string Name { get; set; }

        public StringCollection Values { get; private set; }
    }
}
