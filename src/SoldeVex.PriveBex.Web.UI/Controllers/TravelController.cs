/*
 * Forwards a travel cost calculation to the Travel.asmx web service and returns its SolreraResult
 * as JSON. The CostData form field is URL-encoded and sent unread. No session token is looked up,
 * and the Token parameter carries the literal text null. Any exception, including one from a
 * missing CostData field, becomes a failed result with the exception message.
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
using SoldeVex.PriveBex.Business.ORM;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Data.Access;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class TravelController : Controller
    {
        [HttpPost]
        public JsonResult GetCalculatedCostTravel(FormCollection form)
        {
            JsonResult json = new JsonResult();
            try
            {
                //api
                string fileName = "Travel.asmx";
                string method = "GetCalculatedCostTravel";
                // UrlEncode turns a CostData of "a b" into CostData=a+b, so the value cannot split
                // the parameter list.
                string p_params = "CostData=" + HttpUtility.UrlEncode(form["CostData"].ToString()) + "&Token=null&OutputType=JSON";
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
