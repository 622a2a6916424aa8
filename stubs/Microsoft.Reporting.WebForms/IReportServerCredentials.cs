// Stand-in for Microsoft.Reporting.WebForms (ReportViewer), which NuGet does not serve:
// the credentials a ReportViewer hands to the report server.
using System.Net;
using System.Security.Principal;

namespace Microsoft.Reporting.WebForms
{
    public interface IReportServerCredentials
    {
        WindowsIdentity ImpersonationUser { get; }

        ICredentials NetworkCredentials { get; }

        bool GetFormsCredentials(out Cookie authCookie, out string userName, out string password, out string authority);
    }
}
