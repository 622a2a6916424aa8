/*
 * Relays time-management and payroll requests from the browser to the TM.asmx web service, whose
 * base URL comes from the WebServiceApiUrl2 app setting. Each JSON action reads posted form fields
 * and URL-encodes them into a query-style parameter string. It passes that string, with a service
 * method named like the action, to SOAHelper.InvokeWebService and returns the SolreraResult as
 * JSON. Any exception becomes a failed SolreraResult carrying the exception text. Most actions add
 * the session token and ask for JSON output. ViewCalendarPersonal instead fetches one employee's
 * yearly data and renders it in a calendar view.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Configuration;
using System.Linq.Expressions;
using System.Web.Caching;
using System.Web.Hosting;
using iTextSharp.text;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.ExportImportExcel;
using Microsoft.Reporting.WebForms;
using Newtonsoft.Json;
using SoldeVex.PriveBex.Business.ORM;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Web.Util;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class TMController : BaseAuthController
    {
        /// <summary>
        /// Asks the service for the work days of one employee between two key dates; no session
        /// token is sent.
        /// </summary>
        [HttpPost]
        public JsonResult GetDateWorkDays(FormCollection form)
        {
            // Placeholder only: both the try path and the catch overwrite it, so the action never
            // returns this empty result.
            JsonResult json = new JsonResult();
            try
            {
                //api
                string fileName = "TM.asmx";
                string method = "GetDateWorkDays";
                // HttpUtility.UrlEncode keeps each value from breaking the &-separated list; for
                // example, emp_id "A 1" goes out as emp_id=A+1. A missing field makes the indexer
                // return null and ToString throw, which lands in the catch below.
                string p_params = "emp_id=" + HttpUtility.UrlEncode(form["emp_id"].ToString()) + "&keyDateStart=" + HttpUtility.UrlEncode(form["keyDateStart"].ToString()) + "&keyDateEnd=" + HttpUtility.UrlEncode(form["keyDateEnd"].ToString()) + "&OutputType=JSON";
                json = Json(SOAHelper.InvokeWebService(
                  ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + fileName
                  , method, p_params));
            }
            catch (Exception ex)
            {
                // Errors, whether from a missing field or from the web service call, reach the
                // client as a SolreraResult with success false and the exception text, not as an
                // HTTP error.
                json = Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return json;
        }
        /// <summary>
        /// Renders one employee's calendar for a year, read from the EmployeeID and Year
        /// query-string values rather than from a posted form.
        /// </summary>
        public ActionResult ViewCalendarPersonal()
        {
            string employeeID = Request.QueryString["EmployeeID"];
            string year = Request.QueryString["Year"];

            string fileName = "TM.asmx";
            string method = "GetPersonalWS";
            // Unlike the JSON actions, this one has no try/catch and sends no OutputType or token;
            // a missing query value makes ToString throw, and the exception leaves the action.
            string p_params = "EmpID=" + HttpUtility.UrlEncode(employeeID.ToString()) + "&Year=" + HttpUtility.UrlEncode(year.ToString());
            SolreraResult result = SOAHelper.InvokeWebService(
            ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + fileName
            , method, p_params);

            // The view reads the service result from the calData key.
            ViewData["calData"] = result;

            // The explicit path is needed because the view file's name differs from the action
            // name, so the default view lookup would not find it.
            return View("~/Views/TM/ViewCalender.aspx", ViewData);
        }

        [HttpPost]
        public JsonResult GeneratePersonalWS(FormCollection form)
        {
            JsonResult json = new JsonResult();
            try
            {
                //api
                string token = SessionConfig.Token;
                string fileName = "TM.asmx";
                string method = "GeneratePersonalWS";
                // EmployeeIDFrom and EmployeeIDTo become EmpStart and EmpEnd, an employee range
                // generated for one year; the token goes in as stored, while the other values are
                // URL-encoded.
                string p_params = "&EmpStart=" + HttpUtility.UrlEncode(form["EmployeeIDFrom"].ToString()) + "&EmpEnd=" + HttpUtility.UrlEncode(form["EmployeeIDTo"].ToString())
                    + "&year=" + HttpUtility.UrlEncode(form["Year"].ToString()) + "&token=" + token + "&menuid=" + HttpUtility.UrlEncode(form["menuid"].ToString()) + "&OutputType=JSON";
                json = Json(SOAHelper.InvokeWebService(
                  ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + fileName
                  , method, p_params));
            }
            catch (Exception ex)
            {
                json = Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return json;
        }
        /// <summary>
        /// Same request as GeneratePersonalWS, but bounded by StartDate and EndDate instead of a
        /// whole year.
        /// </summary>
        public JsonResult GeneratePersonalWSPeriod(FormCollection form)
        {
            JsonResult json = new JsonResult();
            try
            {
                //api
                string token = SessionConfig.Token;
                string fileName = "TM.asmx";
                string method = "GeneratePersonalWSPeriod";
                string p_params = "&EmpStart=" + HttpUtility.UrlEncode(form["EmployeeIDFrom"].ToString()) + "&EmpEnd=" + HttpUtility.UrlEncode(form["EmployeeIDTo"].ToString())
                    + "&StartDate=" + HttpUtility.UrlEncode(form["StartDate"].ToString()) + "&EndDate=" + HttpUtility.UrlEncode(form["EndDate"].ToString()) + "&token=" + token + "&menuid=" + HttpUtility.UrlEncode(form["menuid"].ToString()) + "&OutputType=JSON";
                json = Json(SOAHelper.InvokeWebService(
                  ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + fileName
                  , method, p_params));
            }
            catch (Exception ex)
            {
                json = Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return json;
        }

        /// <summary>
        /// This action and the four after it share one shape. The client's single param field is
        /// URL-encoded and forwarded untouched with the token, and only the service method name
        /// differs, so the controller never reads what param holds.
        /// </summary>
        [HttpPost]
        public JsonResult Get_Execute_MD_To_Payroll(FormCollection form)
        {
            JsonResult json = new JsonResult();
            try
            {
                //api
                string token = SessionConfig.Token;
                string fileName = "TM.asmx";
                string method = "Get_Execute_MD_To_Payroll";
                string p_params = "param=" + HttpUtility.UrlEncode(form["param"].ToString()) + "&Token=" + token + "&OutputType=JSON";
                // The service reply is returned as is; success or failure inside it is set by the
                // service, not here.
                json = Json(SOAHelper.InvokeWebService(
                   ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + fileName
                   , method, p_params));
            }
            catch (Exception ex)
            {
                json = Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return json;
        }

        [HttpPost]
        public JsonResult DeleteRecordMdToPayroll(FormCollection form)
        {
            JsonResult json = new JsonResult();
            try
            {
                //api
                string token = SessionConfig.Token;
                string fileName = "TM.asmx";
                string method = "DeleteRecordMdToPayroll";
                string p_params = "param=" + HttpUtility.UrlEncode(form["param"].ToString()) + "&Token=" + token + "&OutputType=JSON";
                json = Json(SOAHelper.InvokeWebService(
                   ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + fileName
                   , method, p_params));
            }
            catch (Exception ex)
            {
                json = Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return json;
        }

        [HttpPost]
        public JsonResult UpdateMDToPayroll(FormCollection form)
        {
            JsonResult json = new JsonResult();
            try
            {
                //api
                string token = SessionConfig.Token;
                string fileName = "TM.asmx";
                string method = "UpdateMDToPayroll";
                string p_params = "param=" + HttpUtility.UrlEncode(form["param"].ToString()) + "&Token=" + token + "&OutputType=JSON";
                json = Json(SOAHelper.InvokeWebService(
                   ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + fileName
                   , method, p_params));
            }
            catch (Exception ex)
            {
                json = Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return json;
        }

        [HttpPost]
        public JsonResult Get_View_MD_to_Payroll(FormCollection form)
        {
            JsonResult json = new JsonResult();
            try
            {
                //api
                string token = SessionConfig.Token;
                string fileName = "TM.asmx";
                string method = "Get_View_MD_to_Payroll";
                // Whatever the service returns for the view request goes straight back to the
                // client, with no shaping in the controller.
                string p_params = "param=" + HttpUtility.UrlEncode(form["param"].ToString()) + "&Token=" + token + "&OutputType=JSON";
                json = Json(SOAHelper.InvokeWebService(
                   ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + fileName
                   , method, p_params));
            }
            catch (Exception ex)
            {
                json = Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return json;
        }

        [HttpPost]
        public JsonResult SaveToPayroll(FormCollection form)
        {
            JsonResult json = new JsonResult();
            try
            {
                //api
                string token = SessionConfig.Token;
                string fileName = "TM.asmx";
                string method = "SaveToPayroll";
                string p_params = "param=" + HttpUtility.UrlEncode(form["param"].ToString()) + "&Token=" + token + "&OutputType=JSON";
                json = Json(SOAHelper.InvokeWebService(
                   ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + fileName
                   , method, p_params));
            }
            catch (Exception ex)
            {
                json = Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return json;
        }
    }
}
