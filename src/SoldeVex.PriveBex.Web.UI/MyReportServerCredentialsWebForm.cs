/*
 * Implements ReportViewer's IReportServerCredentials so report requests authenticate with a fixed
 * network account. The account comes from the rvu and rvp appSettings. It gives no impersonated
 * Windows identity and turns down forms authentication.
 */
using Microsoft.Reporting.WebForms;
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Web;

namespace SoldeVex.PriveBex.Web.UI  
{
    [Serializable]
    public sealed class MyReportServerCredentialsWebForm : IReportServerCredentials
    {
        public WindowsIdentity ImpersonationUser
        {
            get
            {
                // Null means no impersonated Windows identity is given. Authentication relies only
                // on NetworkCredentials.
                return null;
            }
        }
        public ICredentials NetworkCredentials
        {
            get
            {
                // Settings are read again on every property access. If either one is missing or
                // empty, an exception is thrown instead of returning a partial credential.
                String reportUser = ConfigurationManager.AppSettings["rvu"];
                if (string.IsNullOrEmpty(reportUser))
                    throw new Exception("Missing user name from app.config file");
   
                String reportPassword = ConfigurationManager.AppSettings["rvp"];

                if (string.IsNullOrEmpty(reportPassword))
                    throw new Exception("Missing password from app.config file");

                return new NetworkCredential(reportUser, reportPassword);
            }
        }
        public bool GetFormsCredentials(out Cookie authCookie, out string userName, out string password, out string authority)
        {
            authCookie = null;
            userName = null;
            password = null;
            authority = null;
            // Returning false tells the viewer that forms credentials are not used. The out values
            // are only set so the method compiles.
            return false;
        }
    }
}
