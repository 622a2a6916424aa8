/*
 * Relays performance-appraisal requests to the Performance.asmx web service and returns the reply
 * as JSON. Each action copies named form fields into a URL-encoded query string, often under
 * different names than the service uses. It then calls SOAHelper.InvokeWebService at the base URL
 * in the WebServiceApiUrl2 app setting. The session token is sent as Token, as _Token, or not at
 * all, depending on the action. If a required field is missing, ToString throws on null, and the
 * catch returns a SolreraResult with success false and that message.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Mvc;

using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.Web;
using SoldeVex.PriveBex.Web.Util;
using Newtonsoft.Json;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    /// <summary>
    /// Every action here is POST-only and goes through the BaseAuthController base.
    /// </summary>
    public class PerformanceController : BaseAuthController
    {
        [HttpPost]
        public JsonResult getFieldPMS(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "Performance.asmx";
                var method = "getAllField";
                // The posted field and the service parameter are both named _param, and no token
                // is added to this request.
                var param = "_param=" + HttpUtility.UrlEncode(form["_param"].ToString()) + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception ex)
            {
                result = base.Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return result;
        }

        [HttpPost]
        public JsonResult testController(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "Performance.asmx";
                var method = "savePerformance";
                // Despite its name, this action saves an appraisal through savePerformance. It
                // needs all five fields (header, PA0048, PA0049, PA0049A, PA0051), each encoded on
                // its own, and a missing one fails the whole save before the service is called.
                var param = "header=" + HttpUtility.UrlEncode(form["header"].ToString()) + "&PA0048=" + HttpUtility.UrlEncode(form["PA0048"].ToString()) + "&PA0049=" + HttpUtility.UrlEncode(form["PA0049"].ToString()) + "&PA0049A=" + HttpUtility.UrlEncode(form["PA0049A"].ToString()) + "&PA0051=" + HttpUtility.UrlEncode(form["PA0051"].ToString()) + "&Token=" + Token + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception ex)
            {
                result = base.Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return result;
        }

        [HttpPost]
        public JsonResult getListTableRef(FormCollection form)
        {
            var result = new JsonResult();
            try
            {
                var svc = "Performance.asmx";
                var method = "getListTableRef";
                // The form field AppType is renamed to _appraisal_type and EmpID to _empid. For
                // example, AppType=Q1 and EmpID=E01 give
                // "_appraisal_type=Q1&_empid=E01&OutputType=JSON".
                var param = "_appraisal_type=" + HttpUtility.UrlEncode(form["AppType"].ToString()) + "&_empid=" + HttpUtility.UrlEncode(form["EmpID"].ToString()) + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception ex)
            {
                result = base.Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return result;
        }

        [HttpPost]
        public JsonResult deleteData(FormCollection form)
        {
            var result = new JsonResult();
            try
            {
                var svc = "Performance.asmx";
                var method = "deletePerformanceData";
                // A record is identified by employee, sequence, appraisal type and a start and end
                // date. The dates are passed as posted strings, and their format is left to the
                // service.
                var param = "EmpID=" + HttpUtility.UrlEncode(form["EmpID"].ToString()) + "&Seq=" + HttpUtility.UrlEncode(form["Seq"].ToString()) + "&AppType=" + HttpUtility.UrlEncode(form["AppType"].ToString()) + "&StDate=" + HttpUtility.UrlEncode(form["StDate"].ToString()) + "&EnDate=" + HttpUtility.UrlEncode(form["EnDate"].ToString()) + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception ex)
            {
                result = base.Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return result;
        }

        [HttpPost]
        public JsonResult getKPI(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "Performance.asmx";
                var method = "getKPI";
                // The form's Seq is sent as HeaderSeq and the token under the key _Token, unlike
                // the Token key used by savePerformance.
                var param = "empID=" + HttpUtility.UrlEncode(form["EmpID"].ToString()) + "&HeaderSeq=" + HttpUtility.UrlEncode(form["Seq"].ToString()) + "&appType=" + HttpUtility.UrlEncode(form["AppType"].ToString()) + "&_Token=" + Token + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception ex)
            {
                result = base.Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return result;
        }

        [HttpPost]
        public JsonResult getSubKPI(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "Performance.asmx";
                var method = "getSubKPI";
                // This narrows getKPI to a single KPI by adding KPIID and KPISeq on top of the
                // same employee, header and type fields.
                var param = "empID=" + HttpUtility.UrlEncode(form["EmpID"].ToString()) + "&HeaderSeq=" + HttpUtility.UrlEncode(form["Seq"].ToString()) + "&appType=" + HttpUtility.UrlEncode(form["AppType"].ToString()) + "&KPIID=" + HttpUtility.UrlEncode(form["KPIID"].ToString()) + "&KPISeq=" + HttpUtility.UrlEncode(form["KPISeq"].ToString()) + "&_Token=" + Token + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception ex)
            {
                result = base.Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return result;
        }
    }
}
