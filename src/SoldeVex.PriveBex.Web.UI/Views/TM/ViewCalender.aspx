<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="System.Collections" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%
    // calData is a SolreraResult: success, message {type, text}, data (rows of name/value dictionaries).
    dynamic result = ViewData["calData"];
    var rows = new List<IDictionary>();
    var columns = new List<object>();
    string error = null;
    if (result == null)
    {
        error = "No calendar data.";
    }
    else if (!(bool)result.success)
    {
        error = result.message == null ? "The calendar could not be read." : (string)result.message.text;
    }
    else if (result.data is IEnumerable && !(result.data is string))
    {
        foreach (object item in (IEnumerable)(object)result.data)
        {
            var row = item as IDictionary;
            if (row == null)
            {
                continue;
            }
            rows.Add(row);
            foreach (object key in row.Keys)
            {
                if (!columns.Contains(key))
                {
                    columns.Add(key);
                }
            }
        }
    }
%>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Calendar</title>
</head>
<body>
    <h1>Calendar</h1>
    <% if (error != null) { %>
        <p class="error"><%: error %></p>
    <% } else { %>
        <table border="1">
            <tr>
                <% foreach (var column in columns) { %>
                    <th><%: column %></th>
                <% } %>
            </tr>
            <% foreach (var row in rows) { %>
                <tr>
                    <% foreach (var column in columns) { %>
                        <td><%: row.Contains(column) ? row[column] : null %></td>
                    <% } %>
                </tr>
            <% } %>
        </table>
    <% } %>
</body>
</html>
