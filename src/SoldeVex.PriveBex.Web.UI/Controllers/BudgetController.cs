/*
 * Forwards two POST queries, MPPHeadCount and MPPVacant, to Budget.asmx at the WebServiceApiUrl2
 * setting, sending the posted now, ObjectClass and ObjectID values. As a BaseAuthController, it
 * runs the session check in Initialize first. Any exception, including one from a missing form
 * field, is returned as a SolreraResult with success false and the exception message.
 */
using System;
using System.Web;
using System.Web.Mvc;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;
using System.Configuration;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class BudgetController : BaseAuthController
    {
        [HttpPost]
        public JsonResult MPPHeadCount(FormCollection form)
        {
            JsonResult data = new JsonResult();
            try
            {
                string token = this.SessionConfig.Token;
                string url_Service = "Budget.asmx"; 
                string serviceAction = "MPPHeadCount";
                // Each value is URL-encoded. A missing field makes ToString throw
                // NullReferenceException, which the catch below handles. The string starts with
                // '&', and OutputType=JSON is appended.
                string parameters = "&now=" + HttpUtility.UrlEncode(form["now"].ToString())
                                + "&ObjectClass=" + HttpUtility.UrlEncode(form["ObjectClass"].ToString())
                                + "&ObjectID=" + HttpUtility.UrlEncode(form["ObjectID"].ToString())
                                    + "&OutputType=JSON";
                data = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + url_Service, serviceAction, parameters));
            }
            catch (Exception ex)
            {
                // Returns a failure result instead of an error page, so the caller always receives
                // JSON.
                data = Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }

            return data;
        }

        [HttpPost]
        public JsonResult MPPVacant(FormCollection form)
        {
            JsonResult data = new JsonResult();
            try
            {
                string token = this.SessionConfig.Token;
                string url_Service = "Budget.asmx";
                string serviceAction = "MPPVacant";
                // Uses the same parameters as MPPHeadCount; only the service action differs.
                string parameters = "&now=" + HttpUtility.UrlEncode(form["now"].ToString())
                                + "&ObjectClass=" + HttpUtility.UrlEncode(form["ObjectClass"].ToString())
                                + "&ObjectID=" + HttpUtility.UrlEncode(form["ObjectID"].ToString())
                                    + "&OutputType=JSON";
                data = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + url_Service, serviceAction, parameters));
            }
            catch (Exception ex)
            {
                data = Json(new SolreraResult { success = false, message = new SolreraMessage { type = MessageType.Error, text = ex.Message } });
            }

            return data;
        }
    }
}
