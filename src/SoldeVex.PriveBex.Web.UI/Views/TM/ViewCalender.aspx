<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="System.Collections" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="SoldeVex.PriveBex.Core.Application.Message" %>
<% var result = (SolreraResult)ViewData["calData"]; %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Calendar</title>
</head>
<body>
    <h1>Calendar</h1>
    <% if (!result.success) { %>
        <p class="error"><%: result.message.text %></p>
    <% } else { %>
        <table border="1">
            <% foreach (Dictionary<string, object> row in (IEnumerable)result.data) { %>
                <tr>
                    <% foreach (var cell in row) { %>
                        <td><%: cell.Key %>: <%: cell.Value %></td>
                    <% } %>
                </tr>
            <% } %>
        </table>
    <% } %>
</body>
</html>
