// Stand-in for Microsoft's ReportViewer for WebForms (Microsoft.Reporting.WebForms), which NuGet does not serve:
// where the report is processed (this stand-in only asks a report server).
namespace Microsoft.Reporting.WebForms
{
    public enum ProcessingMode
    {
        Local,
        Remote
    }
}
