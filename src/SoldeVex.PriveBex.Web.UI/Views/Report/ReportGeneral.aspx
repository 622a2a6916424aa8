<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Register Assembly="Microsoft.ReportViewer.WebForms" Namespace="Microsoft.Reporting.WebForms" TagPrefix="rsweb" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Configuration" %>
<%@ Import Namespace="Microsoft.Reporting.WebForms" %>
<%
    // Set up here rather than in a <script runat="server"> Page_Load: under Mono, MVC's ViewTypeParserFilter
    // (Views/Web.config) drops <script runat="server"> blocks. This runs as the page renders, before the viewer.
    var parameters = new List<ReportParameter>();
    var values = ViewData["params"] as Dictionary<string, object>;
    if (values != null)
    {
        foreach (var pair in values)
        {
            parameters.Add(new ReportParameter(pair.Key, pair.Value == null ? string.Empty : pair.Value.ToString()));
        }
    }
    ReportViewer1.ServerReport.ReportServerUrl = new Uri(ConfigurationManager.AppSettings["SvcUrlReport"]);
    ReportViewer1.ServerReport.ReportPath = (string)ViewData["report"];
    ReportViewer1.ServerReport.ReportServerCredentials = new SoldeVex.PriveBex.Web.UI.MyReportServerCredentialsWebForm();
    ReportViewer1.ServerReport.SetParameters(parameters);
%>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Report</title>
</head>
<body>
    <h1>Report <%: ViewData["report"] %></h1>
    <form id="form1" runat="server">
        <rsweb:ReportViewer ID="ReportViewer1" runat="server" Width="100%" />
    </form>
</body>
</html>
