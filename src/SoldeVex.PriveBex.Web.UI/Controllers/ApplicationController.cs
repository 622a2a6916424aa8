/*
 * Serves the Application page and a dashboard data endpoint. Index takes root and MenuId from the
 * raw URL and puts them in ViewBag. SolreraDataPostMethod dispatches on the posted MethodName. The
 * retrieval actions query MsSQLServer using the dashboard language stored in the session, plus the
 * table, the dataset and the deserialized field, sort and where parameters. SaveVariantData
 * deserializes the Data field into VariantData and saves it. Every result is returned as a JSON
 * string, and an unknown method name returns an empty string.
 */
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Web.BusinessComponent;
using SoldeVex.PriveBex.Web.Util;
using System;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using SoldeVex.PriveBex.Data.Dashboard;
using SoldeVex.PriveBex.Web.UI.Models;
using Newtonsoft.Json;
using SoldeVex.PriveBex.Common;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class ApplicationController : Controller
    {
        // GET: /Application/
        public ActionResult Index()
        {
            // Menu Content
            string url = this.Request.RawUrl.ToString();
            // Strips the path, '?' and '/' so that only the query pairs remain. For example,
            // "/Application?root=3&MenuId=7" becomes "root=3&MenuId=7".
            url = url.Replace("/Application", "").Replace("/Application/", "").Replace("?", "").Replace("/", "");
            string[] arrUrl = url.Split('&');
            foreach (string u in arrUrl)
            {
                // Keys other than root and MenuId are ignored. A root or MenuId entry without '='
                // makes the [1] index throw IndexOutOfRangeException. Values are used as they
                // appear, without URL decoding.
                if (u.Split('=')[0] == "root")
                {
                    ViewBag.Root = u.Split('=')[1];
                }
                else if (u.Split('=')[0].Replace("?", "") == "MenuId")
                {
                    ViewBag.MenuId = u.Split('=')[1];
                }
                
            }

            return View();
        }

        /// <summary>
        /// [Authorize] rejects requests that do not come from a forms-authenticated user.
        /// </summary>
        [Authorize]
        public virtual string SolreraDataPostMethod(FormCollection form)
        {
            var action = form["MethodName"];
            var solreraBIParams = new SolreraBIJsonParams();
            solreraBIParams.TableName = form["TableName"];
            solreraBIParams.MethodName = action;
            // A missing DatasetName becomes "".
            solreraBIParams.DatasetName = form["DatasetName"] == null ? "" : form["DatasetName"];

            VariantData DataParams = null;

            // When no parameters field is posted, an empty Parameter is used so that the cases
            // below can read fields, sortFields and whereConditions.
            if (form["parameters"] != null)
            {
                solreraBIParams.Parameters = JsonConvert.DeserializeObject<Models.Parameter>(form["parameters"].ToString());
            }
            else
            {
                solreraBIParams.Parameters = new Models.Parameter();
            }

            switch (action)
            {
                case "RetrieveListOfTable":
                    // Maps the '*' wildcard to SQL LIKE '%'. For example, "Emp*" becomes "Emp%".
                    return JsonConvert.SerializeObject(MsSQLServer.RetrieveListOfTable(solreraBIParams.TableName.Replace("*", "%")));

                case "RetrieveListOfLanguage":
                    // The session must hold SolreraDashboardLangId; if that entry is missing,
                    // ToString throws NullReferenceException.
                    return JsonConvert.SerializeObject(MsSQLServer.RetrieveDatabaseData(QuerySQLServer.Query_ListOfLanguage,
                                                                                        Session["SolreraDashboardLangId"].ToString(),
                                                                                        solreraBIParams.TableName,
                                                                                        solreraBIParams.DatasetName,
                                                                                        solreraBIParams.Parameters.fields,
                                                                                        solreraBIParams.Parameters.sortFields,
                                                                                        solreraBIParams.Parameters.whereConditions));
                case "RetrieveListOfColumnsAttributes":
                    // Replaces Parameters when the posted JSON deserialized to null, for example
                    // the text "null".
                    if (solreraBIParams.Parameters == null)
                    {
                        solreraBIParams.Parameters = new Models.Parameter();
                    }

                    return JsonConvert.SerializeObject(MsSQLServer.RetrieveDatabaseData(QuerySQLServer.Query_ListOfColumnsAttributes,
                                                                                        Session["SolreraDashboardLangId"].ToString(),
                                                                                        solreraBIParams.TableName,
                                                                                        (string.IsNullOrEmpty(solreraBIParams.DatasetName) ? "" : solreraBIParams.DatasetName),
                                                                                        solreraBIParams.Parameters.fields,
                                                                                        solreraBIParams.Parameters.sortFields,
                                                                                        solreraBIParams.Parameters.whereConditions));
                case "RetrieveData":
                    // Passes an empty query in place of a QuerySQLServer constant, unlike the two
                    // retrieval cases above.
                    return JsonConvert.SerializeObject(MsSQLServer.RetrieveDatabaseData("",
                                                                                        Session["SolreraDashboardLangId"].ToString(),
                                                                                        solreraBIParams.TableName,
                                                                                        solreraBIParams.DatasetName,
                                                                                        solreraBIParams.Parameters.fields,
                                                                                        solreraBIParams.Parameters.sortFields,
                                                                                        solreraBIParams.Parameters.whereConditions));
            }

            // Solrera Dashboard Data
            if (form["Data"] != null)
            {
                // Data is read only for actions that were not handled by the first switch.
                DataParams = JsonConvert.DeserializeObject<VariantData>(form["Data"].ToString());
            }

            switch (action)
            {
                case "SaveVariantData":
                    // Requires the Data field. Without it, DataParams stays null and this line
                    // throws NullReferenceException.
                    return JsonConvert.SerializeObject(MsSQLServer.SaveVariantData(DataParams.variant_name,
                                                                                   DataParams.page_name,
                                                                                   DataParams.variant_version,
                                                                                   DataParams.variant_group,
                                                                                   DataParams.data));
            }
            // Unknown method names fall through to an empty response.
            return string.Empty;
        }
    }
}
