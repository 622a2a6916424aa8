/*
 * Fetches organisation chart data from the ORM.asmx web service at the WebServiceApiUrl2 setting
 * and returns it to the browser. Each data action builds a query string from URL-encoded form
 * fields plus the session token, then calls SOAHelper.InvokeWebService. It round-trips the reply
 * through JSON into a SolreraResult to reach its data member, and returns that member.
 * ViewOrgChart makes no service call and only packs its arguments into a comma-separated string
 * for the OrgChartView view.
 */
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class OrgChartController : BaseAuthController
    {
        public ActionResult downloadOrgChart()
        {
            return View("OrgChartDownload");
        }

        public ActionResult DownloadChart(FormCollection form)
        {
            string Token = SessionConfig.Token;
            string sFunctionApi = "ORM.asmx";
            string sMethodApi = "downloadChart";
            // The query carries the chart range, object, template, layer and staff fields along
            // with the session token. OutputType=JSON asks the service to reply in JSON.
            string sParamApi = "StartDate=" + HttpUtility.UrlEncode(form["StartDate"]) + "&EndDate=" + HttpUtility.UrlEncode(form["EndDate"]) + "&ObjectID=" + HttpUtility.UrlEncode(form["ObjectID"]) + "&Template=" + HttpUtility.UrlEncode(form["Template"]) + "&param_layer=" + HttpUtility.UrlEncode(form["param_layer"]) + "&Staff=" + HttpUtility.UrlEncode(form["Staff"]) + "&Token=" + Token + "&OutputType=JSON";
            JsonResult res = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + sFunctionApi, sMethodApi, sParamApi));
            // Json(...) only wraps the reply here and is never sent as a response. Serializing
            // res.Data and parsing it back turns whatever the service returned into a typed
            // SolreraResult.
            string myjsonstring = JsonConvert.SerializeObject(res.Data);
            SolreraResult mr = JsonConvert.DeserializeObject<SolreraResult>(myjsonstring);
            var ChartData = mr.data;
            var javaScriptSerializerForDataExport = new JavaScriptSerializer();
            // JavaScriptSerializer has a default length limit and throws when its output exceeds
            // it. Raising the limit to int.MaxValue lets large charts serialize.
            javaScriptSerializerForDataExport.MaxJsonLength = int.MaxValue;
            return new ContentResult { Content = javaScriptSerializerForDataExport.Serialize(ChartData), ContentType = "application/json" };
        }

        public ActionResult getItemOrgChartJS(FormCollection form)
        {
            string Token = SessionConfig.Token;
            string sFunctionApi = "ORM.asmx";
            string sMethodApi = "GenerateItemChart";
            // The same flow as DownloadChart, but it calls GenerateItemChart and sends no
            // param_layer or Staff.
            string sParamApi = "StartDate=" + HttpUtility.UrlEncode(form["StartDate"]) + "&EndDate=" + HttpUtility.UrlEncode(form["EndDate"]) + "&ObjectID=" + HttpUtility.UrlEncode(form["ObjectID"]) + "&Template=" + HttpUtility.UrlEncode(form["Template"]) + "&Token=" + Token + "&OutputType=JSON";

            JsonResult res = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + sFunctionApi, sMethodApi, sParamApi));
            string myjsonstring = JsonConvert.SerializeObject(res.Data);
            SolreraResult mr = JsonConvert.DeserializeObject<SolreraResult>(myjsonstring);
            var ChartData = mr.data;
            var javaScriptSerializerForDataExport = new JavaScriptSerializer();
            javaScriptSerializerForDataExport.MaxJsonLength = int.MaxValue;
            return new ContentResult { Content = javaScriptSerializerForDataExport.Serialize(ChartData), ContentType = "application/json" };
        }

        public String getItemOrgChart(FormCollection form)
        {

            string Token = SessionConfig.Token;

            string layer = form["param_layer"].ToString();
            string Staff = form["Staff"].ToString();

            string sFunctionApi = "ORM.asmx";
            string sMethodApi = "GenerateItemChart";
            // It calls the same service method as getItemOrgChartJS, with param_layer and Staff
            // appended after the token.
            string sParamApi = "StartDate=" + HttpUtility.UrlEncode(form["StartDate"]) + "&EndDate=" + HttpUtility.UrlEncode(form["EndDate"]) + "&ObjectID=" + HttpUtility.UrlEncode(form["ObjectID"]) + "&Template=" + HttpUtility.UrlEncode(form["Template"]) + "&Token=" + Token + "&param_layer=" + HttpUtility.UrlEncode(layer) + "&Staff=" + HttpUtility.UrlEncode(Staff) + "&OutputType=JSON";

            JsonResult res = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + sFunctionApi, sMethodApi, sParamApi));
            string myjsonstring = JsonConvert.SerializeObject(res.Data);
            SolreraResult mr = JsonConvert.DeserializeObject<SolreraResult>(myjsonstring);
            var ChartData = mr.data;
            // The chart data is returned through ToString rather than JavaScriptSerializer. MVC
            // wraps a non-ActionResult return value as plain content.
            return ChartData.ToString();
        }

        public ActionResult ViewOrgChart(string StartDate, string EndDate, string ObjectID, string Template, string param_layer, string Staff)
        {
            string Token = SessionConfig.Token;

            // For example, StartDate "s", ObjectID "42", Template "A", param_layer "2" and Staff
            // "1" give "s,42,A,2,1". EndDate is not part of the string.
            string sParam = StartDate + "," + ObjectID + "," + Template + "," + param_layer + "," + Staff;
            ViewData["scriptJS"] = sParam;
            // ViewData is passed as the view's model as well as being available through ViewData
            // itself.
            return View("OrgChartView", ViewData);
        }
    }
}
