/*
 * Covers the report controller. Parameters posted to SetParamReport are held in the session and
 * come back in the view data of ViewReportInline. The test then renders them through a
 * ReportViewer configured the same way as the report page. Other tests check that unknown report
 * ids are refused and that the pay slip PDF needs a password. The last test runs the report
 * credentials in a separate AppDomain with its own config file, to check that a missing user
 * setting is refused.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using System.Web.UI;
using iTextSharp.text.pdf;
using Microsoft.Reporting.WebForms;
using SoldeVex.PriveBex.Web.UI.Controllers;
using Xunit;

namespace SoldeVex.PriveBex.Web.UI.Tests
{
    public class ReportTests
    {
        [Fact]
        public void ReportParametersAreKeptInTheSessionAndShownInTheRenderedReport()
        {
            var company = Guid.NewGuid().ToString("N");
            var site = new Site();
            var report = site.Controller<ReportController>();

            // ReportID and selection choose the report, and the remaining fields become its
            // parameters.
            var set = report.SetParamReport(new FormCollection { { "ReportID", "RPT001" }, { "selection", "1" }, { "CompanyID", company }, { "EmployeeID", "E42" } });
            Assert.True(BrowserJson.Read(set)["success"]);
            Assert.Equal(company, site.Session["CompanyID"]);
            var view = (ViewResult)report.ViewReportInline("RPT001", "1");

            Assert.Equal("ReportGeneral", view.ViewName);
            var parameters = (Dictionary<string, object>)view.ViewData["params"];
            // ReportID and selection are left out, so only CompanyID and EmployeeID remain as
            // parameters.
            Assert.Equal(new Dictionary<string, object> { { "CompanyID", company }, { "EmployeeID", "E42" } }, parameters);
            // The catalogue maps RPT001 to this report server path.
            Assert.Equal("/HR/EmployeeList", view.ViewData["report"]);

            // As Views/Report/ReportGeneral.aspx sets up its ReportViewer.
            var viewer = new ReportViewer();
            // The SvcUrlReport app setting gives the report server base URL.
            viewer.ServerReport.ReportServerUrl = new Uri(ConfigurationManager.AppSettings["SvcUrlReport"]);
            viewer.ServerReport.ReportPath = (string)view.ViewData["report"];
            viewer.ServerReport.ReportServerCredentials = new MyReportServerCredentialsWebForm();
            // Every parameter value is sent as its ToString text.
            viewer.ServerReport.SetParameters(parameters.Select(p => new ReportParameter(p.Key, p.Value.ToString())));
            var html = new StringWriter();
            viewer.RenderControl(new HtmlTextWriter(html));

            // The rendered page is expected to show the report path as a heading and one table row
            // per parameter, in the order they were posted.
            Assert.Contains("<h1>/HR/EmployeeList</h1>", html.ToString());
            Assert.Contains("<tr><td>CompanyID</td><td>" + company + "</td></tr><tr><td>EmployeeID</td><td>E42</td></tr>", html.ToString());
        }

        [Fact]
        public void UnknownReportIsRefusedWhenItsParametersAreSetAndWhenItIsViewed()
        {
            // An id of RPT followed by a fresh GUID cannot be in the catalogue.
            var id = "RPT" + Guid.NewGuid().ToString("N");
            var report = new Site().Controller<ReportController>();

            Assert.Equal("Report ID is not found", BrowserJson.Text(report.SetParamReport(new FormCollection { { "ReportID", id }, { "selection", "1" } })));
            // For an unknown id, ViewReportInline answers with plain content instead of a view.
            Assert.Equal("Report catalog null", ((ContentResult)report.ViewReportInline(id, "1")).Content);
        }

        [Fact]
        public void PaySlipPdfOpensOnlyWithThePasswordFromTheServiceTier()
        {
            // The first two underscore-separated parts of the name are expected on the page as
            // EmployeeID and Period.
            var pdf = ((FileContentResult)new Site().Controller<ReportController>().DownloadReport("E42_202401_ABC")).FileContents;

            // Opening the PDF without a password must fail, which shows it is encrypted with a
            // user password.
            Assert.Throws<BadPasswordException>(() => new PdfReader(pdf));
            // Page 1's content stream is read as ASCII, so the PDF text-show operators (Tj) can be
            // matched as plain text.
            var page = Encoding.ASCII.GetString(new PdfReader(pdf, Encoding.ASCII.GetBytes("E42-CBA")).GetPageContent(1));
            Assert.Contains("(EmployeeID = E42) Tj", page);
            Assert.Contains("(Period = 202401) Tj", page);
        }

        [Fact]
        public void ReportCredentialsWithoutTheReportUserSettingAreRefused()
        {
            // The temporary config holds only the rvp setting, so no rvu setting is present for
            // the credentials to read.
            var config = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(config, "<configuration><appSettings><add key=\"rvp\" value=\"rvpass\" /></appSettings></configuration>");
            // A new AppDomain reads its own configuration file, so the missing setting is tested
            // without touching this domain's App.config; the same base directory lets the site
            // assemblies load.
            var domain = AppDomain.CreateDomain("without-rvu", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                // DoCallBack runs ReadCredentials inside that domain, and the result comes back
                // only through SetData and GetData.
                domain.DoCallBack(ReadCredentials);
                Assert.Equal("Missing user name from app.config file", domain.GetData("error"));
            }
            finally
            {
                // The domain is unloaded and the temporary file deleted even when the assertion
                // fails.
                AppDomain.Unload(domain);
                File.Delete(config);
            }
        }

        /// <summary>
        /// The method is static with nothing captured, so its delegate can run in another
        /// AppDomain. It stores either the credentials text or the thrown message under "error",
        /// and the test expects the message.
        /// </summary>
        private static void ReadCredentials()
        {
            try
            {
                AppDomain.CurrentDomain.SetData("error", new MyReportServerCredentialsWebForm().NetworkCredentials.ToString());
            }
            catch (Exception ex)
            {
                AppDomain.CurrentDomain.SetData("error", ex.Message);
            }
        }
    }
}
