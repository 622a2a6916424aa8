/*
 * Serves JSON to a browser tree and object-assignment UI. Each action parses the request, calls
 * the BaseORM singleton in the business layer and wraps what it returns as { data = ... }, or as {
 * result = ... } for the write actions. Tree actions first split the client's node key into a
 * class prefix and an eight-character object id. They then either load that node's subtree or, in
 * the Auth variants, first ask the ORM.asmx GetORMAuth web service which objects may be shown.
 * Every business or service call passes SessionConfig.Token, so each request carries the current
 * session's token.
 */
using SoldeVex.PriveBex.Business.Util;
using SoldeVex.PriveBex.Business.ORM;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Web.BusinessComponent;
using SoldeVex.PriveBex.Web.Util;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Configuration;
using Newtonsoft.Json;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    /// <summary>
    /// Only GetObjTree_1 is limited to POST; every other action returns with
    /// JsonRequestBehavior.AllowGet, so MVC will also send their JSON in reply to GET requests.
    /// </summary>
    public class ORMController : BaseAuthController
    {

        [HttpPost]
        public JsonResult GetObjTree_1(FormCollection form)
        {
            // Reads its inputs from posted form fields rather than from action parameters; a
            // missing or blank tree code ends the request with a JSON null body instead of the {
            // data } shape the other actions use.
            string TreeStructCode = string.IsNullOrEmpty(form["tree_struct_code"]) ? "" : form["tree_struct_code"];
            if (string.IsNullOrWhiteSpace(TreeStructCode)) { return Json(null); }

            // Node keys are a class prefix followed by an eight-character object id: a
            // 10-character key has a two-character class, and any other length is treated as a
            // one-character class. For example "AB12345678" gives class "AB" and id "12345678",
            // while "O12345678" gives class "O" and id "12345678". A key longer than 10 keeps only
            // characters 1 to 8 as the id, and a non-root key shorter than nine characters makes
            // Substring throw.
            var i = 0;
            if (form["node"] != null)
            {
                if (form["node"].Length == 10)
                {
                    i = 2;
                }
                else
                {
                    i = 1;
                }
            }
            else { i = 1; }

            string nodeid = "";
            // "root" leaves both id and class empty. A null or empty node does the same, because
            // CompareTo against null is nonzero and the emptiness check then skips Substring.
            if ("root".CompareTo(form["node"]) == 0) { nodeid = ""; }
            else { if (!string.IsNullOrEmpty(form["node"])) { nodeid = form["node"].Substring(i, 8); } }
            string nodeClass = "";
            if ("root".CompareTo(form["node"]) == 0) { nodeClass = ""; }
            else { if (!string.IsNullOrEmpty(form["node"])) { nodeClass = form["node"].Substring(0, i); } }




            // An absent key date is passed on as an empty string.
            string keyDate = string.IsNullOrEmpty(form["key_date"]) ? "" : form["key_date"];


            List<ObjectTree> data = new List<ObjectTree>();
            data = BaseORM.Instance.GetRelObjectTreeAsync(nodeid, nodeClass, TreeStructCode, keyDate, SessionConfig.Token);

            return Json(new { data = data }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Uses the same node parsing, but only "root" goes to GetRelObjectTreeAsync; any other
        /// node is looked up with GetObjectORM for that single class and id.
        /// </summary>
        public JsonResult GetRelObjectTreeAsyncOld(
         string node
         , string tree_struct_code
         , string keyDate
         )
        {
            string TreeStructCode = string.IsNullOrEmpty(tree_struct_code) ? "" : tree_struct_code;
            List<ObjectTree> deptTrees = new List<ObjectTree>();
            // A blank tree code returns an empty data array rather than null.
            if (string.IsNullOrWhiteSpace(TreeStructCode)) { return Json(new { data = deptTrees }, JsonRequestBehavior.AllowGet); }
            var i = 0;
            if (node != null)
            {
                if (node.Length == 10)
                {
                    i = 2;
                }
                else
                {
                    i = 1;
                }
            }
            else { i = 1; }

            string nodeid = "";
            if ("root".CompareTo(node) == 0) { nodeid = ""; }
            else { if (!string.IsNullOrEmpty(node)) { nodeid = node.Substring(i, 8); } }
            string nodeClass = "";
            if ("root".CompareTo(node) == 0) { nodeClass = ""; }
            else { if (!string.IsNullOrEmpty(node)) { nodeClass = node.Substring(0, i); } }


            if ("root".CompareTo(node) == 0)
            {
                deptTrees = BaseORM.Instance.GetRelObjectTreeAsync(nodeid, nodeClass, tree_struct_code, keyDate, SessionConfig.Token);
            }
            else
            {
                string OutputMessage = "";
                // OutputMessage is filled by the business call but is not sent to the client;
                // "99991231" goes in the edate position.
                deptTrees = BaseORM.Instance.GetObjectORM(nodeClass, nodeid, tree_struct_code, keyDate, "99991231", SessionConfig.Token, out OutputMessage);
            }

            return Json(new { data = deptTrees }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Loads tree nodes limited to what GetORMAuth returns for ObjectClass and MenuID. The
        /// first returned row decides the mode: an ObjectID of "*" loads the subtree under the
        /// requested node as GetRelObjectTreeAsync does. Any other result ignores the requested
        /// node and joins the GetObjectORM results for each listed object id.
        /// </summary>
        public JsonResult GetRelObjectTreeAsyncAuth(
          string node
         , string tree_struct_code
         , string keyDate
         , string ObjectClass
         , string MenuID
         )
        {
            string TreeStructCode = string.IsNullOrEmpty(tree_struct_code) ? "" : tree_struct_code;
            string nodeid = "";
            List<ObjectTree> deptTrees = new List<ObjectTree>();
            if (string.IsNullOrWhiteSpace(TreeStructCode)) { return Json(new { data = deptTrees }, JsonRequestBehavior.AllowGet); }

            string SolreraServlet = "ORM.asmx";
            string SolreraFunction = "GetORMAuth";
            // Parameters are joined into a query-style string in this order, with the session
            // token and a JSON output type appended.
            string SolreraParameter = "ObjectClass=" + ObjectClass + "&MenuID=" + MenuID + "&Token=" + SessionConfig.Token + "&OutputType=JSON";
            // The service result is wrapped in a JsonResult only so it can be read back through
            // Data. It is then serialised to JSON text and deserialised as SolreraResult so that
            // its data member can be turned into one dictionary per row.
            var result = Json(
            SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + SolreraServlet, SolreraFunction, SolreraParameter)
            );
            string SolreraJson = JsonConvert.SerializeObject(result.Data);
            object SolreraData = JsonConvert.DeserializeObject<SolreraResult>(SolreraJson).data;
            IEnumerable<Dictionary<string, object>> SolreraReport = ServiceDictionary.Instance.DeserializeDictionary(SolreraData);
            // When no rows come back, deptTrees stays empty and the response is { data: [] }.
            if (SolreraReport.Count() > 0)
            {
                var dataFirst = SolreraReport.FirstOrDefault();
                // Only the first row is checked for "*"; the remaining rows play no part on that
                // path.
                if (dataFirst["ObjectID"].ToString() == "*")
                {
                    var i = 0;
                    if (node != null)
                    {
                        if (node.Length == 10)
                        {
                            i = 2;
                        }
                        else
                        {
                            i = 1;
                        }
                    }
                    else { i = 1; }

                    if ("root".CompareTo(node) == 0) { nodeid = ""; }
                    else { if (!string.IsNullOrEmpty(node)) { nodeid = node.Substring(i, 8); } }
                    string nodeClass = "";
                    if ("root".CompareTo(node) == 0) { nodeClass = ""; }
                    else { if (!string.IsNullOrEmpty(node)) { nodeClass = node.Substring(0, i); } }
                    deptTrees = BaseORM.Instance.GetRelObjectTreeAsync(nodeid, nodeClass, tree_struct_code, keyDate, SessionConfig.Token);
                }
                else
                {


                    // Each row becomes a node key of ObjectClass plus its ObjectID. A
                    // one-character class with an eight-character id makes 9 characters and parses
                    // back into class and id, while a two-character class gives length 10 and a
                    // two-character prefix. The node parameter is overwritten here, so the
                    // requested node has no effect on this path.
                    foreach (var dict in SolreraReport)
                    {

                        node = ObjectClass + dict["ObjectID"].ToString();


                        var i = 0;
                        if (node != null)
                        {
                            if (node.Length == 10)
                            {
                                i = 2;
                            }
                            else
                            {
                                i = 1;
                            }
                        }
                        else { i = 1; }

                        if ("root".CompareTo(node) == 0) { nodeid = ""; }
                        else { if (!string.IsNullOrEmpty(node)) { nodeid = node.Substring(i, 8); } }
                        string nodeClass = "";
                        if ("root".CompareTo(node) == 0) { nodeClass = ""; }
                        else { if (!string.IsNullOrEmpty(node)) { nodeClass = node.Substring(0, i); } }


                        string OutputMessage = "";
                        // Each object's entries are appended in row order; an empty result adds
                        // nothing, and entries repeated across rows are kept.
                        var delimit = BaseORM.Instance.GetObjectORM(nodeClass, nodeid, tree_struct_code, keyDate, "99991231", SessionConfig.Token, out OutputMessage);
                        if (delimit.Count() > 0)
                        {
                            deptTrees.AddRange(delimit);
                        }
                    }

                }

            }


            return Json(new { data = deptTrees }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Unfiltered tree load: a blank tree code gives an empty list, and otherwise the parsed
        /// node goes straight to GetRelObjectTreeAsync, whether or not it is "root".
        /// </summary>
        public JsonResult GetRelObjectTreeAsync(
         string node
         , string tree_struct_code
         , string keyDate
         )
        {
            string TreeStructCode = string.IsNullOrEmpty(tree_struct_code) ? "" : tree_struct_code;
            string nodeid = "";
            List<ObjectTree> deptTrees = new List<ObjectTree>();
            if (string.IsNullOrWhiteSpace(TreeStructCode)) { return Json(new { data = deptTrees }, JsonRequestBehavior.AllowGet); }
            var i = 0;
            if (node != null)
            {
                if (node.Length == 10)
                {
                    i = 2;
                }
                else
                {
                    i = 1;
                }
            }
            else { i = 1; }


            if ("root".CompareTo(node) == 0) { nodeid = ""; }
            else { if (!string.IsNullOrEmpty(node)) { nodeid = node.Substring(i, 8); } }
            string nodeClass = "";
            if ("root".CompareTo(node) == 0) { nodeClass = ""; }
            else { if (!string.IsNullOrEmpty(node)) { nodeClass = node.Substring(0, i); } }


            deptTrees = BaseORM.Instance.GetRelObjectTreeAsync(nodeid, nodeClass, tree_struct_code, keyDate, SessionConfig.Token);

            return Json(new { data = deptTrees }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Returns the entries for one object, with class, id and date range supplied directly by
        /// the client instead of a node key.
        /// </summary>
        public JsonResult GetObjectORM(
        string @class
         , string @object
         , string tree_struct_code
         , string sdate
         , string edate
       )
        {
            List<ObjectTree> objectOrg = new List<ObjectTree>();
            string OutputMessage = string.Empty;
            objectOrg = BaseORM.Instance.GetObjectORM(@class, @object, tree_struct_code, sdate, edate, SessionConfig.Token, out OutputMessage);
            return Json(new { data = objectOrg }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Passes straight through to the business layer for the context-menu entries of one object
        /// class.
        /// </summary>
        public JsonResult GetContextMenuData(string @class)
        {
            string OutputMessage = string.Empty;
            List<ObjectContexMenu> obj = new List<ObjectContexMenu>();
            obj = BaseORM.Instance.GetContextMenuData(@class, out OutputMessage);
            return Json(new { data = obj }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Returns the business layer's SolreraResult whole inside data; isOneLevel is forwarded
        /// unchanged.
        /// </summary>
        public JsonResult GetCostCenter(string ObjectID, string @class, string keyDate, bool isOneLevel)
        {
            string OutputMessage = string.Empty;
            SolreraResult obj = new SolreraResult();
            obj = BaseORM.Instance.GetCostCenter(ObjectID, @class, keyDate, isOneLevel, out OutputMessage);
            return Json(new { data = obj }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Assigns Obj/Class to parent ParObj/ParClass for StartDate to EndDate, also passing the
        /// previous parent and IsHead. The outcome is returned under a result key, not data, so
        /// callers must read result.
        /// </summary>
        public JsonResult AssignToObject(string Obj, string Class, string ParObj, string ParClass, string ParObjOld, string ParClassOld, string StartDate, string EndDate, bool IsHead)
        {
            SolreraResult data = new SolreraResult();
            data = BaseORM.Instance.AssignToObject(Obj, Class, ParObj, ParClass, ParObjOld, ParClassOld, StartDate, EndDate, SessionConfig.Token, IsHead);
            return Json(new { result = data }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Delimits one object's record running from StartDate to EndDate at DelimitDate; as with
        /// AssignToObject, the outcome is returned under result.
        /// </summary>
        public JsonResult DelimitObject(string DelimitDate, string Obj, string Class, string StartDate, string EndDate)
        {
            SolreraResult data = new SolreraResult();
            data = BaseORM.Instance.DelimitObject(DelimitDate, Obj, Class, StartDate, EndDate, SessionConfig.Token);
            return Json(new { result = data }, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Paged search forwarded to the SearchByObject web service. page, start and limit are
        /// passed on as received, and the response carries the service's totalRecords beside the
        /// rows.
        /// </summary>
        public JsonResult SearchByObject(

     string StartDate, string EndDate, string ObjectID, string ObjectClass, string ObjectClassTarget, string ObjectDescription, string Abbreviation, string MenuID, string TreeStructCode, string page, string start, string limit)
        {


            string SolreraServlet = "ORM.asmx";
            string SolreraFunction = "SearchByObject";
            string SolreraParameter = "StartDate=" + StartDate
                + "&EndDate=" + EndDate
                + "&ObjectID=" + ObjectID
                + "&ObjectClass=" + ObjectClass
                + "&ObjectClassTarget=" + ObjectClassTarget
                + "&ObjectDescription=" + ObjectDescription
                + "&Abbreviation=" + Abbreviation
                + "&MenuID=" + MenuID
                + "&TreeStructCode=" + TreeStructCode
                + "&page=" + page
                + "&start=" + start
                + "&limit=" + limit
                + "&Token=" + SessionConfig.Token
                + "&OutputType=JSON";
            var result = Json(
            SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + SolreraServlet, SolreraFunction, SolreraParameter)
            );
            // The same JSON is deserialised twice, once to keep totalRecords and once to pull out
            // data. The data member is then replaced by its dictionary rows before the response is
            // built.
            string SolreraJson = JsonConvert.SerializeObject(result.Data);
            SolreraResult Solrera = JsonConvert.DeserializeObject<SolreraResult>(SolreraJson);
            object SolreraData = JsonConvert.DeserializeObject<SolreraResult>(SolreraJson).data;
            IEnumerable<Dictionary<string, object>> SolreraReport = ServiceDictionary.Instance.DeserializeDictionary(SolreraData);
            Solrera.data = SolreraReport;
            Solrera.success = true;
            return Json(new
            {
                data = Solrera.data,
                totalRecords = Solrera.totalRecords
            }, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Tree load for the ObjectTreeMPP model with the usual node parsing. It has no
        /// blank-tree-code check, so tree_struct_code is forwarded even when it is blank or null.
        /// </summary>
        public JsonResult GetRelObjectTreeAsyncMPP(
        string node
         , string tree_struct_code
         , string keyDate
         )
        {
            string TreeStructCode = string.IsNullOrEmpty(tree_struct_code) ? "" : tree_struct_code;

            var i = 0;
            if (node != null)
            {
                if (node.Length == 10)
                {
                    i = 2;
                }
                else
                {
                    i = 1;
                }
            }
            else { i = 1; }

            string nodeid = "";
            if ("root".CompareTo(node) == 0) { nodeid = ""; }
            else { if (!string.IsNullOrEmpty(node)) { nodeid = node.Substring(i, 8); } }
            string nodeClass = "";
            if ("root".CompareTo(node) == 0) { nodeClass = ""; }
            else { if (!string.IsNullOrEmpty(node)) { nodeClass = node.Substring(0, i); } }



            List<ObjectTreeMPP> deptTrees = new List<ObjectTreeMPP>();
            deptTrees = BaseORM.Instance.GetRelObjectTreeAsyncMPP(nodeid, nodeClass, tree_struct_code, keyDate, SessionConfig.Token);

            return Json(new { data = deptTrees }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Single-object lookup returning ObjectTreeMPP entries; otherwise it matches GetObjectORM.
        /// </summary>
        public JsonResult GetObjectORMMPP(
        string @class
         , string @object
         , string tree_struct_code
         , string sdate
         , string edate
       )
        {
            List<ObjectTreeMPP> objectOrg = new List<ObjectTreeMPP>();
            string OutputMessage = string.Empty;
            objectOrg = BaseORM.Instance.GetObjectORMMPP(@class, @object, tree_struct_code, sdate, edate, SessionConfig.Token, out OutputMessage);
            return Json(new { data = objectOrg }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Date-range version of GetRelObjectTreeAsyncAuth: keyDate and keyDateEnd are both passed
        /// on, to GetRelObjectTreeAsyncPeriode on the "*" path and to GetObjectORMPeriode per
        /// listed object.
        /// </summary>
        public JsonResult GetRelObjectTreeAsyncAuthPeriode(
             string node
            , string tree_struct_code
            , string keyDate
             , string keyDateEnd
            , string ObjectClass
            , string MenuID
            )
        {
            string TreeStructCode = string.IsNullOrEmpty(tree_struct_code) ? "" : tree_struct_code;
            string nodeid = "";
            List<ObjectTree> deptTrees = new List<ObjectTree>();
            if (string.IsNullOrWhiteSpace(TreeStructCode)) { return Json(new { data = deptTrees }, JsonRequestBehavior.AllowGet); }

            string SolreraServlet = "ORM.asmx";
            string SolreraFunction = "GetORMAuth";
            string SolreraParameter = "ObjectClass=" + ObjectClass + "&MenuID=" + MenuID + "&Token=" + SessionConfig.Token + "&OutputType=JSON";
            var result = Json(
            SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + SolreraServlet, SolreraFunction, SolreraParameter)
            );
            string SolreraJson = JsonConvert.SerializeObject(result.Data);
            object SolreraData = JsonConvert.DeserializeObject<SolreraResult>(SolreraJson).data;
            // A response without data skips parsing entirely and returns an empty list.
            if (SolreraData != null)
            {
            IEnumerable<Dictionary<string, object>> SolreraReport = ServiceDictionary.Instance.DeserializeDictionary(SolreraData);
            var dataFirst = SolreraReport.FirstOrDefault();
            // dataFirst is null when the service returns no rows. That case falls to the loop
            // below, which has nothing to iterate, so the result stays empty.
            if (dataFirst != null && dataFirst["ObjectID"].ToString() == "*")
            {
                var i = 0;
                if (node != null)
                {
                    if (node.Length == 10)
                    {
                        i = 2;
                    }
                    else
                    {
                        i = 1;
                    }
                }
                else { i = 1; }

                if ("root".CompareTo(node) == 0) { nodeid = ""; }
                else { if (!string.IsNullOrEmpty(node)) { nodeid = node.Substring(i, 8); } }
                string nodeClass = "";
                if ("root".CompareTo(node) == 0) { nodeClass = ""; }
                else { if (!string.IsNullOrEmpty(node)) { nodeClass = node.Substring(0, i); } }
                deptTrees = BaseORM.Instance.GetRelObjectTreeAsyncPeriode(nodeid, nodeClass, tree_struct_code, keyDate, keyDateEnd, SessionConfig.Token);
            }
            else
            {


                // Rebuilds a node key from ObjectClass and each ObjectID exactly as
                // GetRelObjectTreeAsyncAuth does, replacing the requested node.
                foreach (var dict in SolreraReport)
                {

                    node = ObjectClass + dict["ObjectID"].ToString();


                    var i = 0;
                    if (node != null)
                    {
                        if (node.Length == 10)
                        {
                            i = 2;
                        }
                        else
                        {
                            i = 1;
                        }
                    }
                    else { i = 1; }

                    if ("root".CompareTo(node) == 0) { nodeid = ""; }
                    else { if (!string.IsNullOrEmpty(node)) { nodeid = node.Substring(i, 8); } }
                    string nodeClass = "";
                    if ("root".CompareTo(node) == 0) { nodeClass = ""; }
                    else { if (!string.IsNullOrEmpty(node)) { nodeClass = node.Substring(0, i); } }


                    string OutputMessage = "";
                    // Each listed object is fetched for the keyDate to keyDateEnd range instead of
                    // a fixed end value.
                    var delimit = BaseORM.Instance.GetObjectORMPeriode(nodeClass, nodeid, tree_struct_code, keyDate, keyDateEnd, SessionConfig.Token, out OutputMessage);
                    if (delimit.Count() > 0)
                    {
                        deptTrees.AddRange(delimit);
                    }
                }

            }

            }


            return Json(new { data = deptTrees }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Date-range counterpart of GetRelObjectTreeAsync, with the same node parsing and the same
        /// blank-code check.
        /// </summary>
        public JsonResult GetRelObjectTreeAsyncPeriode(
                 string node
                , string tree_struct_code
                , string keyDate
                , string keyDateEnd
                )
        {
            string TreeStructCode = string.IsNullOrEmpty(tree_struct_code) ? "" : tree_struct_code;
            string nodeid = "";
            List<ObjectTree> deptTrees = new List<ObjectTree>();
            if (string.IsNullOrWhiteSpace(TreeStructCode)) { return Json(new { data = deptTrees }, JsonRequestBehavior.AllowGet); }
            var i = 0;
            if (node != null)
            {
                if (node.Length == 10)
                {
                    i = 2;
                }
                else
                {
                    i = 1;
                }
            }
            else { i = 1; }


            if ("root".CompareTo(node) == 0) { nodeid = ""; }
            else { if (!string.IsNullOrEmpty(node)) { nodeid = node.Substring(i, 8); } }
            string nodeClass = "";
            if ("root".CompareTo(node) == 0) { nodeClass = ""; }
            else { if (!string.IsNullOrEmpty(node)) { nodeClass = node.Substring(0, i); } }


            deptTrees = BaseORM.Instance.GetRelObjectTreeAsyncPeriode(nodeid, nodeClass, tree_struct_code, keyDate, keyDateEnd, SessionConfig.Token);

            return Json(new { data = deptTrees }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Date-range counterpart of GetObjectORM, forwarding sdate and edate.
        /// </summary>
        public JsonResult GetObjectORMPeriode(
          string @class
                 , string @object
                 , string tree_struct_code
                 , string sdate
                 , string edate
               )
        {
            List<ObjectTree> objectOrg = new List<ObjectTree>();
            string OutputMessage = string.Empty;
            objectOrg = BaseORM.Instance.GetObjectORMPeriode(@class, @object, tree_struct_code, sdate, edate, SessionConfig.Token, out OutputMessage);
            return Json(new { data = objectOrg }, JsonRequestBehavior.AllowGet);
        }

    }
}
