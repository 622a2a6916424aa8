/*
 * Checks the organisation tree and chart controllers against known object ids. SignedIn logs a
 * user in through Authentication with the configured client ID and puts the returned token in a
 * new Site's session. Controllers built from that Site then act as that user. The tree answers are
 * read as rows of nodes whose key is "id".
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using SoldeVex.PriveBex.Web.BusinessComponent;
using SoldeVex.PriveBex.Web.UI.Controllers;
using Xunit;

namespace SoldeVex.PriveBex.Web.UI.Tests
{
    public class OrmTests
    {
        /// <summary>
        /// Each call gets its own Site, so the tokens of two users never share a session; the error
        /// text filled in by Login is not read.
        /// </summary>
        private static Site SignedIn(string userName, string password)
        {
            string error = null;
            var site = new Site();
            site.Session["Token"] = Authentication.Instance.Login(WebDataConfig.Instance.ClientID, userName, password, "EN", "Web", ref error).Token;
            return site;
        }

        /// <summary>
        /// Each tree node carries its object key under "id".
        /// </summary>
        private static IEnumerable<object> Ids(object result)
        {
            return BrowserJson.Rows(result).Select(node => node["id"]);
        }

        [Fact]
        public void AuthorisedTreeGivesTheChildrenOfTheNodeForAllObjectsAndTheUsersOwnObjectsOtherwise()
        {
            // Both users ask for the same node, template, date, class and menu; only the signed-in
            // user differs.
            var all = SignedIn("alice", "secret1").Controller<ORMController>().GetRelObjectTreeAsyncAuth("O10000002", "T1", "20240101", "O", "ORM01");
            var own = SignedIn("bob", "secret2").Controller<ORMController>().GetRelObjectTreeAsyncAuth("O10000002", "T1", "20240101", "O", "ORM01");

            // alice gets the node's children, while bob gets his own objects, and these include
            // the node itself.
            Assert.Equal(new[] { "S20000001", "CC30000001" }, Ids(all));
            Assert.Equal(new[] { "O10000002", "O10000003" }, Ids(own));
        }

        [Fact]
        public void OrgChartItemsAreTheObjectAndItsDescendantsAndTheChartViewGetsItsScript()
        {
            var chart = new Site().Controller<OrgChartController>();

            // EndDate is sent empty, and the layer and staff flags are passed as strings.
            var items = chart.getItemOrgChart(new FormCollection { { "StartDate", "20240101" }, { "EndDate", "" }, { "ObjectID", "O10000002" }, { "Template", "T1" }, { "param_layer", "2" }, { "Staff", "1" } });
            var view = (ViewResult)chart.ViewOrgChart("20240101", "20241231", "O10000002", "T1", "2", "1");

            // The item list is a bare array rather than an envelope with data, so it is read and
            // cast instead of going through Rows.
            Assert.Equal(new[] { "O10000002", "S20000001", "CC30000001" }, ((IEnumerable)BrowserJson.Read(items)).Cast<Dictionary<string, object>>().Select(item => item["id"]));
            Assert.Equal("OrgChartView", view.ViewName);
            // scriptJS joins start date, object, template, layer and staff with commas; the end
            // date passed to the view does not appear.
            Assert.Equal("20240101,O10000002,T1,2,1", view.ViewData["scriptJS"]);
        }

        /// <summary>
        /// "O10000001" is nine characters and "CC30000001" ten, and both forms of id are expected
        /// to reach their object.
        /// </summary>
        [Fact]
        public void NodeIdsOfNineAndTenCharactersReachTheirObject()
        {
            var orm = new Site().Controller<ORMController>();

            var children = orm.GetRelObjectTreeAsync("O10000001", "T1", "20240101");
            // The old tree call answers with the cost centre's own node, whose text is its name.
            var costCenter = orm.GetRelObjectTreeAsyncOld("CC30000001", "T1", "20240101");

            Assert.Equal(new[] { "O10000002", "O10000003" }, Ids(children));
            Assert.Equal("Finance Cost Center", BrowserJson.Rows(costCenter).Single()["text"]);
        }
    }
}
