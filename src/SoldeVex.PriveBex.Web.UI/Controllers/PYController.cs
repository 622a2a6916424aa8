/*
 * Forwards payroll-control requests from the browser to the PY.asmx web service and returns the
 * service's reply as JSON. Each action except testController reads the posted "param" field and
 * URL-encodes it. It appends OutputType=JSON, and for every action but GetPayrollControl it also
 * appends the session token. It then calls SOAHelper.InvokeWebService at the base URL held in the
 * WebServiceApiUrl2 app setting. Exceptions raised inside the try blocks, including a missing
 * "param" field, become a SolreraResult with success false and the exception text, so those
 * failures reach the client as a JSON body rather than an error page.
 */
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Web.Util;
using System;
using System.Configuration;
using System.Web;
using System.Linq;
using System.Web.Mvc;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    /// <summary>
    /// Every action in this controller accepts POST only, and all of them go through the
    /// BaseAuthController base.
    /// </summary>
    public class PYController : BaseAuthController
    {
        [HttpPost]
        public JsonResult testController(FormCollection form)
        {
            var param = form["test_param"]; // parameter from form
            var data = form["data"];        // parameter data

            // Only test_param is echoed back. If that field was not posted, the value is null and
            // the JsonResult writes an empty body.
            return base.Json(param, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public JsonResult RunningPayrollExecution(FormCollection form)
        {
            // The token is read before the try block, so an exception from reading it is not
            // converted into a JSON error by the catch below.
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "PY.asmx";
                var method = "PayrollExecution";
                // UrlEncode keeps the posted value inside one field, so "a&b=c" is sent as
                // param=a%26b%3dc rather than splitting into extra fields. The token is appended
                // as it is, with no encoding. If "param" is absent, ToString on null throws, and
                // the catch reports it.
                var param = "param=" + HttpUtility.UrlEncode(form["param"].ToString()) + "&Token=" + Token + "&OutputType=JSON";
                // A slash is inserted between the configured base URL and the .asmx name, so the
                // setting is expected to have no trailing slash.
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception ex)
            {
                // The exception message is the only error detail returned, and the type is always
                // MessageType.Error.
                result = base.Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return result;
        }

        [HttpPost]
        public JsonResult GetPayrollControl(FormCollection form)
        {
            var result = new JsonResult();
            try
            {
                var svc = "PY.asmx";
                var method = "GetPayrollControl";
                // Unlike the other payroll-control actions, this lookup sends no Token field to
                // the service.
                var param = "param=" + HttpUtility.UrlEncode(form["param"].ToString()) + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception ex)
            {
                result = base.Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return result;
        }

        [HttpPost]
        public JsonResult CreatePayrollControl(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "PY.asmx";
                var method = "CreatePayrollControl";
                // The create request carries the same three fields as the update and delete
                // requests: the encoded param, the raw token and OutputType.
                var param = "param=" + HttpUtility.UrlEncode(form["param"].ToString()) + "&Token=" + Token + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception ex)
            {
                result = base.Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return result;
        }

        [HttpPost]
        public JsonResult UpdatePayrollControl(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "PY.asmx";
                var method = "UpdatePayrollControl";
                // The update request is built the same way as the create request, and only the
                // service method name differs.
                var param = "param=" + HttpUtility.UrlEncode(form["param"].ToString()) + "&Token=" + Token + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception ex)
            {
                result = base.Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return result;
        }

        [HttpPost]
        public JsonResult DeletePayrollControl(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "PY.asmx";
                var method = "DeletePayrollControl";
                // A single-item delete. DeletePayrollList below is the batch form, and
                // GetDeletePayrollList supplies its candidates.
                var param = "param=" + HttpUtility.UrlEncode(form["param"].ToString()) + "&Token=" + Token + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception ex)
            {
                result = base.Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return result;
        }

        [HttpPost]
        public JsonResult GetDeletePayrollList(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "PY.asmx";
                var method = "GetDeletePayrollList";
                // The list of payroll entries that can be deleted is fetched with the same param
                // and token shape as the other calls.
                var param = "param=" + HttpUtility.UrlEncode(form["param"].ToString()) + "&Token=" + Token + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception ex)
            {
                result = base.Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }
            return result;
        }

        [HttpPost]
        public JsonResult DeletePayrollList(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "PY.asmx";
                var method = "DeletePayrollList";
                // The posted "param" string goes to the service unchanged apart from URL encoding,
                // so its inner format is decided entirely between the page and the service.
                var param = "param=" + HttpUtility.UrlEncode(form["param"].ToString()) + "&Token=" + Token + "&OutputType=JSON";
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
