/*
 * Runs controller actions against the database on connection string "PriveBex" and checks the
 * outcome by reading the database directly with a small one-parameter SQL helper. Random GUID
 * names for users, variants and tables keep runs apart from each other and from earlier data.
 * Covers deleting a user across the five user tables, saving and reading dashboard variants,
 * language and column lists, table-name patterns, and the 401 answer for an anonymous caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Linq;
using System.Security.Principal;
using System.Web.Mvc;
using Moq;
using SoldeVex.PriveBex.Web.UI.Controllers;
using Xunit;

namespace SoldeVex.PriveBex.Web.UI.Tests
{
    public class DatabaseTests
    {
        private static readonly string[] UserTables = { "suser", "susergeneraldata", "suserpersonalization", "suserprofile", "suserrole" };

        /// <summary>
        /// Opens a new connection from the provider factory named in the configuration and binds
        /// userName to the single parameter u. Returns the first column of the first row as a long;
        /// a null scalar, meaning no row, gives 0.
        /// </summary>
        private static long Sql(string sql, string userName)
        {
            var settings = ConfigurationManager.ConnectionStrings["PriveBex"];
            using (var connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection())
            {
                connection.ConnectionString = settings.ConnectionString;
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = sql;
                var parameter = command.CreateParameter();
                parameter.ParameterName = "u";
                parameter.Value = userName;
                command.Parameters.Add(parameter);
                return Convert.ToInt64(command.ExecuteScalar() ?? 0L);
            }
        }

        private static long UserRows(string userName)
        {
            // Builds one SELECT that adds one count(*) subquery per user table. A user with one
            // row in each table gives 5.
            return Sql("SELECT " + string.Join(" + ", UserTables.Select(t => "(SELECT count(*) FROM " + t + " WHERE \"UserName\" = @u)")), userName);
        }

        private static List<object> Column(string json, string name)
        {
            // Reads a JSON array of objects and takes the named field from each row, keeping the
            // row order.
            return ((IEnumerable)BrowserJson.Read(json)).Cast<Dictionary<string, object>>().Select(row => row[name]).ToList();
        }

        [Fact]
        public void DeleteUserClearsThatUsersRowsFromTheFiveUserTables()
        {
            var gone = "u" + Guid.NewGuid().ToString("N");
            var kept = "u" + Guid.NewGuid().ToString("N");
            foreach (var user in new[] { gone, kept })
            {
                // One batch of five INSERTs joined by ";" gives each table one row (@u, 'x'). It
                // expects every user table to have two columns with the user name first.
                Sql(string.Join(";", UserTables.Select(t => "INSERT INTO " + t + " VALUES (@u, 'x')")), user);
            }

            new Site().Controller<DevtController>().DeleteUser(gone);

            Assert.Equal(0, UserRows(gone));
            // The other user's five rows must survive, so the delete is limited to the given user.
            Assert.Equal(5, UserRows(kept));
        }

        [Fact]
        public void DashboardPageReadsItsRootAndMenuAndItsDataComesFromPostgreSql()
        {
            var variant = Guid.NewGuid().ToString("N");
            // The query string carries root and MenuId, which Index is expected to expose through
            // ViewBag.
            var site = new Site { RawUrl = "/Application?root=R1&MenuId=M2" };
            site.Session["SolreraDashboardLangId"] = "EN";
            var app = site.Controller<ApplicationController>();

            var index = (ViewResult)app.Index();
            // "1" is the row count of the single update or insert that MsSQLServer.SaveVariantData
            // performs.
            var saved = app.SolreraDataPostMethod(new FormCollection { { "MethodName", "SaveVariantData" }, { "Data", "{\"variant_name\":\"" + variant + "\",\"page_name\":\"/Application\",\"variant_version\":\"1\",\"variant_group\":\"G\",\"data\":\"{}\"}" } });
            // The parameters take the shapes that MsSQLServer.RetrieveDatabaseData parses: field
            // names, a "field='value'" condition whose quotes are stripped, and a "field desc"
            // sort.
            var rows = app.SolreraDataPostMethod(new FormCollection { { "MethodName", "RetrieveData" }, { "TableName", "svariant" }, { "parameters", "{\"fields\":[\"variant_group\",\"page_name\"],\"whereConditions\":[\"variant_name='" + variant + "'\"],\"sortFields\":[\"page_name desc\"]}" } });
            var languages = app.SolreraDataPostMethod(new FormCollection { { "MethodName", "RetrieveListOfLanguage" }, { "parameters", "{}" } });
            // Leaving out parameters must give the same JSON as an empty parameters object.
            var languagesWithoutParameters = app.SolreraDataPostMethod(new FormCollection { { "MethodName", "RetrieveListOfLanguage" } });
            var columns = app.SolreraDataPostMethod(new FormCollection { { "MethodName", "RetrieveListOfColumnsAttributes" }, { "TableName", "svariant" } });

            Assert.Equal("R1", (string)index.ViewBag.Root);
            Assert.Equal("M2", (string)index.ViewBag.MenuId);
            Assert.Equal("1", saved);
            // Only the two requested fields come back, in the order they were asked for.
            Assert.Equal(new object[] { new Dictionary<string, object> { { "variant_group", "G" }, { "page_name", "/Application" } } }, BrowserJson.Read(rows));
            Assert.Equal(new[] { "EN", "IDN" }, Column(languages, "LangId"));
            Assert.Equal(languages, languagesWithoutParameters);
            // The columns are expected in ordinal order, which is the order of the svariant
            // insert.
            Assert.Equal(new[] { "variant_name", "variant_version", "variant_group", "page_name", "data" }, Column(columns, "ColumnName"));
        }

        [Fact]
        public void TablePatternListsTheMatchingTablesOnlyAndOnlyToASignedInUser()
        {
            // The "*" pattern must match exactly the five user tables and nothing else.
            var tables = new Site().Controller<ApplicationController>().SolreraDataPostMethod(new FormCollection { { "MethodName", "RetrieveListOfTable" }, { "TableName", "suser*" } });
            var anonymous = new Site().Controller<ApplicationController>();
            // A GenericIdentity with an empty name reports itself as not authenticated.
            Mock.Get(anonymous.HttpContext).Setup(c => c.User).Returns(new GenericPrincipal(new GenericIdentity(""), new string[0]));

            // Going through the action invoker, rather than calling the method directly, runs the
            // action's filters, which must answer 401.
            anonymous.ActionInvoker.InvokeAction(anonymous.ControllerContext, "SolreraDataPostMethod");

            Assert.Equal(UserTables, Column(tables, "TableName"));
            Mock.Get(anonymous.Response).VerifySet(r => r.StatusCode = 401);
        }
    }
}
