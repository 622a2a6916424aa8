/*
 * Relays talent-management calculations to the Talent.asmx web service and returns its reply as
 * JSON. Each POST action copies a fixed set of form fields into a URL-encoded query string, adding
 * the session token, MenuId and OutputType=JSON. It then calls SOAHelper.InvokeWebService at the
 * base URL in the WebServiceApiUrl2 app setting. Every listed field must be posted, since ToString
 * on a missing one throws. Such exceptions are caught and returned as a SolreraResult with success
 * false and the exception message.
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
    /// Every action in this controller is POST-only and goes through the BaseAuthController base.
    /// </summary>
    public class TalentController : BaseAuthController
    {
        [HttpPost]
        public JsonResult TalentCalculation(FormCollection form)
        {
            // The token is read outside the try, so an exception from reading it is not converted
            // into JSON.
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "Talent.asmx";
                var method = "TalentCalculation";
                // EmpID, Job and MenuId are encoded, while the token is inserted as it is between
                // them.
                var param = "EmpID=" + HttpUtility.UrlEncode(form["EmpID"].ToString()) + "&Job=" + HttpUtility.UrlEncode(form["Job"].ToString()) + "&Token=" + Token + "&MenuId=" + HttpUtility.UrlEncode(form["MenuId"].ToString()) + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception ex)
            {
                result = base.Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return result;
        }

        [HttpPost]
        public JsonResult SuccesionPlanning(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "Talent.asmx";
                var method = "SuccesionPlanning";
                // All nineteen form fields are required. Several are renamed on the way:
                // PayrollGradeStart and PayrollGradeEnd become PayGradeFrom and PayGradeTo, and
                // PayrollType, PayrollArea and PayrollClass become PayType, PayArea and PayClass.
                // The remaining fields keep their form names.
                var param = "Job=" + HttpUtility.UrlEncode(form["Job"].ToString()) + "&CompanyID=" + HttpUtility.UrlEncode(form["CompanyID"].ToString())
                    + "&EmployeeArea=" + HttpUtility.UrlEncode(form["EmployeeArea"].ToString()) + "&EmployeeOffice=" + HttpUtility.UrlEncode(form["EmployeeOffice"].ToString())
                    + "&EmployeeStatus=" + HttpUtility.UrlEncode(form["EmployeeStatus"].ToString()) + "&EmployeeType=" + HttpUtility.UrlEncode(form["EmployeeType"].ToString()) + "&EmployeeSubType=" + HttpUtility.UrlEncode(form["EmployeeSubType"].ToString())
                    + "&PayrollGroup=" + HttpUtility.UrlEncode(form["PayrollGroup"].ToString())
                    + "&PayGradeFrom=" + HttpUtility.UrlEncode(form["PayrollGradeStart"].ToString())
                    + "&PayGradeTo=" + HttpUtility.UrlEncode(form["PayrollGradeEnd"].ToString())
                    + "&Organization=" + HttpUtility.UrlEncode(form["Organization"].ToString())
                    + "&PayType=" + HttpUtility.UrlEncode(form["PayrollType"].ToString())
                    + "&PayArea=" + HttpUtility.UrlEncode(form["PayrollArea"].ToString())
                    + "&PayClass=" + HttpUtility.UrlEncode(form["PayrollClass"].ToString())
                    + "&JobEmployee=" + HttpUtility.UrlEncode(form["JobEmployee"].ToString())
                    + "&JobLevel=" + HttpUtility.UrlEncode(form["JobLevel"].ToString())
                    + "&JobFamily=" + HttpUtility.UrlEncode(form["JobFamily"].ToString())
                    + "&JobFunction=" + HttpUtility.UrlEncode(form["JobFunction"].ToString())
                    + "&Token=" + Token + "&MenuId=" + HttpUtility.UrlEncode(form["MenuId"].ToString()) + "&OutputType=JSON";
                // The service method name matches its spelling in Talent.asmx, so it must not be
                // corrected on this side alone.
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception ex)
            {
                result = base.Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return result;
        }

        [HttpPost]
        public JsonResult CareerPlanning(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "Talent.asmx";
                var method = "CareerPlanning";
                // Unlike SuccesionPlanning, this request keeps the form field names unchanged:
                // grade range, payroll type, area and class, and the job attributes for one
                // employee.
                var param = "EmpID=" + HttpUtility.UrlEncode(form["EmpID"].ToString()) + "&GradeFrom=" + HttpUtility.UrlEncode(form["GradeFrom"].ToString()) + "&GradeTo=" + HttpUtility.UrlEncode(form["GradeTo"].ToString()) + "&PayrollType=" + HttpUtility.UrlEncode(form["PayrollType"].ToString()) + "&PayrollArea=" + HttpUtility.UrlEncode(form["PayrollArea"].ToString()) + "&PayrollClass=" + HttpUtility.UrlEncode(form["PayrollClass"].ToString()) + "&Job=" + HttpUtility.UrlEncode(form["Job"].ToString()) + "&JobFamily=" + HttpUtility.UrlEncode(form["JobFamily"].ToString()) + "&JobLevel=" + HttpUtility.UrlEncode(form["JobLevel"].ToString()) + "&JobFunction=" + HttpUtility.UrlEncode(form["JobFunction"].ToString()) + "&Token=" + Token + "&MenuId=" + HttpUtility.UrlEncode(form["MenuId"].ToString()) + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception ex)
            {
                // Errors are returned in the same shape as in the other actions, so the page can
                // handle them in one way.
                result = base.Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return result;
        }
    }
}
