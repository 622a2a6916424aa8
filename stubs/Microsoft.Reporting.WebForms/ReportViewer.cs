// Stand-in for Microsoft's ReportViewer for WebForms (Microsoft.Reporting.WebForms), which NuGet does not serve:
// the control asks the report server to render its report as HTML and writes the answer into the page.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.Reporting.WebForms
{
    public class ReportViewer : WebControl
    {
        private readonly ServerReport serverReport = new ServerReport();

        public ServerReport ServerReport
        {
            get { return serverReport; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>
        /// Unlike Microsoft's control, which draws a toolbar and loads pages through its own
        /// handler, this stub fetches the whole report once as HTML4.0 through URL access and
        /// writes that markup, or an exception's encoded message, inside a plain div.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            try
            {
                writer.Write(Fetch());
            }
            catch (Exception ex)
            {
                writer.Write(HttpUtility.HtmlEncode(ex.Message));
            }
        }

        private string Fetch()
        {
            var url = new StringBuilder();
            url.Append(serverReport.ReportServerUrl.AbsoluteUri).Append("?").Append(serverReport.ReportPath);
            url.Append("&rs:Command=Render&rs:Format=HTML4.0");
            foreach (var parameter in serverReport.Parameters)
            {
                foreach (var value in parameter.Values)
                {
                    url.Append("&").Append(Uri.EscapeDataString(parameter.Name));
                    url.Append("=").Append(Uri.EscapeDataString(value ?? string.Empty));
                }
            }

            var uri = new Uri(url.ToString());
            var request = (HttpWebRequest)WebRequest.Create(uri);
            if (serverReport.ReportServerCredentials != null)
            {
                var credentials = serverReport.ReportServerCredentials.NetworkCredentials;
                request.Credentials = credentials;
                request.PreAuthenticate = true;
                var credential = credentials.GetCredential(uri, "Basic");
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credential.UserName + ":" + credential.Password));
            }

            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
