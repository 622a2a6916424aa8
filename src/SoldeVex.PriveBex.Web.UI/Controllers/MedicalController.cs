/*
 * Relays medical-claim requests from the client to the Medical web service. Each action
 * URL-encodes named form fields into a query string, calls SOAHelper.InvokeWebService at the
 * WebServiceApiUrl2 address, and returns the result as JSON. Any exception, including one from a
 * missing form field, is caught and returned as a failed SolreraResult that carries an Error
 * message with the exception text.
 */
using System;
using System.Web;
using System.Web.Mvc;
using SoldeVex.PriveBex.Web.UI.Models;
using System.Configuration;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class MedicalController : BaseAuthController
    {
        [HttpPost]
        public JsonResult GetPlafon(FormCollection form)
        {
            // Starts as an empty JsonResult but is replaced on both the success and the error
            // path.
            JsonResult jr = new JsonResult();
            try {
                string serviceName = "Medical.asmx";
                string methodName = "GetPlafon";
                // The form indexer returns null for a field that was not posted, so ToString
                // throws and the catch returns the error; the field name here is lower-case param.
                string sb = "Param=" + HttpUtility.UrlEncode(form["param"].ToString()) + "&OutputType=JSON";

                jr = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, sb));
            }
            catch (Exception ex) { jr = Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } }); }
            return jr;
        }

        [HttpPost]
        public JsonResult CalculateClaim(FormCollection form)
        {
            JsonResult jr = new JsonResult();
            try
            {
                string serviceName = "Medical.asmx";
                string methodName = "CalculateClaim";
                // Any one of these six fields being absent throws before the service is called.
                // Encoding keeps dates or values with spaces, slashes or ampersands intact as
                // single parameters.
                string sb = "Param=" + HttpUtility.UrlEncode(form["param"].ToString()) +
                "&EmployeeID=" + HttpUtility.UrlEncode(form["EmployeeID"].ToString()) +
                "&TreatmentType=" + HttpUtility.UrlEncode(form["TreatmentType"].ToString()) +
                "&FamilyCategory=" + HttpUtility.UrlEncode(form["FamilyCategory"].ToString()) +
                "&StartDate=" + HttpUtility.UrlEncode(form["StartDate"].ToString()) +
                "&EndDate=" + HttpUtility.UrlEncode(form["EndDate"].ToString()) +
                "&OutputType=JSON";
                jr = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, sb));
            }
            catch (Exception ex) { jr = Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } }); }
            return jr;
        }

        [HttpPost]
        public JsonResult CekCostTypeFrequency(FormCollection form)
        {
            JsonResult jr = new JsonResult();
            try
            {
                string serviceName = "Medical.asmx";
                string methodName = "CekCostTypeFrequency";
                // The language is taken from the posted LangID field rather than from the session.
                string sb = "EmployeeID=" + HttpUtility.UrlEncode(form["EmployeeID"].ToString()) +
                    "&StartDate=" + HttpUtility.UrlEncode(form["StartDate"].ToString()) +
                    "&MedicalFamily=" + HttpUtility.UrlEncode(form["MedicalFamily"].ToString()) +
                    "&TreatmentType=" + HttpUtility.UrlEncode(form["TreatmentType"].ToString()) +
                    "&DataCostType=" + HttpUtility.UrlEncode(form["DataCostType"].ToString()) +
                    "&LangID=" + HttpUtility.UrlEncode(form["LangID"].ToString()) +
                    "&Action=" + HttpUtility.UrlEncode(form["Action"].ToString()) +
                    "&OutputType=JSON";
                jr = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, sb));
            }
            catch (Exception ex) { jr = Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } }); }
            return jr;
        }

        [HttpPost]
        public JsonResult MassUpdateClaimStatus(FormCollection form)
        {
            JsonResult jr = new JsonResult();
            try
            {
                string serviceName = "Medical.asmx";
                string methodName = "MassUpdateClaimStatus";
                // Only this action in the controller adds the session token; data is encoded as
                // one value, so any structure inside it is left to the service to parse.
                string sb = "ClaimStatus=" + HttpUtility.UrlEncode(form["ClaimStatus"].ToString()) +
                "&data="+HttpUtility.UrlEncode(form["data"].ToString())+
                "&Token=" + SessionConfig.Token+
                "&OutputType=JSON";

                jr = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, sb));
            }
            catch (Exception ex) { jr = Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } }); }
            return jr;
        }
    }
}
