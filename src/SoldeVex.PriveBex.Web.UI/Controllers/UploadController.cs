/*
 * Accepts an uploaded Excel workbook, stores it briefly on disk and asks the Upload.asmx web
 * service to import it by path. Each upload action reads option fields from the form and checks
 * the File part's extension against xls and xlsx. It saves the file under a new GUID name in the
 * configured upload folder or the site's /Uploads folder, calls the service with the path and the
 * session token, then deletes the file. The three actions differ in service method and extra
 * fields: UploadBalance sends company, fiscal year and period and IsClearFirst, UploadJurnal
 * leaves out IsClearFirst, and UploadInitPayCumm sends none of them. Initialize checks the license
 * state for each request and builds the SessionConfig.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Configuration;
using System.Linq.Expressions;
using System.Web.Caching;
using System.Web.Hosting;
using iTextSharp.text;
using SoldeVex.PriveBex.Core.Application;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.ExportImportExcel;
using Microsoft.Reporting.WebForms;
using SoldeVex.PriveBex.Business.ORM;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Data.Access;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class UploadController : Controller
    {
        /// <summary>
        /// Built in Initialize for each request; actions read Token and LangId from it.
        /// </summary>
        public Web.Util.SessionConfig SessionConfig;

        protected override void Initialize(RequestContext requestContext)
        {
            base.Initialize(requestContext);
            // When the license check fails, the response is redirected to /Info and the method
            // returns before SessionConfig is built, so it stays null on that path.
            if (!Util.WebState.Licensed)
            {
                requestContext.HttpContext.Response.Redirect("/Info");
                return;
            }

            // Wraps the current session and request; it must exist before any upload runs, because
            // each upload action reads SessionConfig.Token.
            SessionConfig = new Util.SessionConfig(requestContext.HttpContext.Session, requestContext.HttpContext.Request);
        }

        public ActionResult Index()
        {
           return View();
        }

        public JsonResult UploadBalance(FormCollection form)
        {
            // Flags arrive as strings: ForceSaveData "1" gives true, and anything else or a
            // missing field gives false. UploadExecute "0" means simulate, so a missing
            // UploadExecute sends simulate=False.
            var isForceSave = form["ForceSaveData"] == "1";
            var Table = form["Table"];
            var uploadExecute = form["UploadExecute"];
            var isSimulate = uploadExecute == "0";
            var FiscalyearRun = form["FiscalYearRun"];
            var FiscalPeriodRun = form["FiscalPeriodRun"];
            var CompanyID = form["CompanyID"]; //for balance sheet
            var IsClearFirst = form["IsClearFirst"];//for balance sheet

            // Allowed extensions are compared without the dot and in lower case: "Book.XLSX" gives
            // ".XLSX", then "xlsx", which matches; a name with no extension gives an empty string
            // and is refused.
            var uploadedExtensions = new[] { "xls", "xlsx" };
            HttpPostedFileBase file = Request.Files["File"];

            string token = SessionConfig.Token;
            var jsonResult = new JsonResult();

            // With no File part or a refused extension, nothing is saved or sent, and the action
            // returns an empty JsonResult with no data.
            if (file != null)
            {
                var fileExtension = Path.GetExtension(file.FileName);
                if (uploadedExtensions.Contains(fileExtension.ToLower().TrimStart('.')))
                {
                    var defFileName = Guid.NewGuid().ToString();
                    // The setting is joined to the GUID without a separator, so UploadFolder has
                    // to end with one; the /Uploads branch uses Path.Combine instead.
                    var tmpFilePath =
                        ConfigurationSettings.AppSettings["UploadFolder"] +
                        defFileName;

                    // When UsingWebFolderFile is "1", the configured folder is ignored and the
                    // file goes under the site's /Uploads folder.
                    if (ConfigurationSettings.AppSettings["UsingWebFolderFile"] == "1")
                    {
                        string webFolderPath = HttpContext.Server.MapPath("/Uploads");
                        tmpFilePath = Path.Combine(webFolderPath, defFileName);
                    }
                    try
                    {

                        //create and save temporary physical file
                        var fileName = tmpFilePath;
                        // A GUID name never contains ".xls", so ".xls" is normally appended, and
                        // an .xlsx upload is therefore also stored with an .xls suffix. Updating
                        // tmpFilePath keeps the path sent to the service, and the one deleted in
                        // the catch, equal to the saved file.
                        if (!tmpFilePath.Contains(".xls")) { fileName = tmpFilePath + ".xls"; tmpFilePath = fileName; }
                        file.SaveAs(fileName);
                        // If the save left no file, the service is not called and the empty result
                        // is returned.
                        if (System.IO.File.Exists(fileName))
                        {
                            //api
                            string fileNameApi = "Upload.asmx";
                            string method = "UploadBalance";
                            // The service receives only the file's path, not its contents. Boolean
                            // flags print as True or False, and a missing CompanyID, fiscal or
                            // IsClearFirst field is sent as an empty value, since UrlEncode
                            // returns null for null.
                            string p_params = "tableName=" + HttpUtility.UrlEncode(Table) + "&tmpFilePath=" + tmpFilePath + "&Token=" + token + "&forceAction=" + isForceSave
                                + "&simulate=" + isSimulate + "&OutputType=JSON&CompanyID=" + HttpUtility.UrlEncode(CompanyID) + "&FiscalYearRun=" + HttpUtility.UrlEncode(FiscalyearRun) + "&FiscalPeriodRun=" + HttpUtility.UrlEncode(FiscalPeriodRun) + "&IsClearFirst=" + HttpUtility.UrlEncode(IsClearFirst);
                            jsonResult = Json(SOAHelper.InvokeWebService(
                              ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + fileNameApi
                              , method, p_params));

                            //delete physical file
                            FileInfo fileF = new FileInfo(fileName);
                            // Deletion waits until the service call has returned, so the file
                            // exists for the whole call.
                            fileF.Delete();
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure in the save, the call or the delete removes the temporary
                        // file if present. It then returns success false with message 000005 in
                        // the session language, with the exception text as its parameter.
                        if (System.IO.File.Exists(tmpFilePath)) System.IO.File.Delete(tmpFilePath);
                        jsonResult = Json(new SolreraResult { success = false, message = GetMessage.GetMessageWithParam("000005", SessionConfig.LangId, e.Message) });
                    }
                }
            }

            return jsonResult;
        }
        /// <summary>
        /// Same flow as UploadBalance against the service's UploadJurnal method, without the
        /// IsClearFirst field.
        /// </summary>
        public JsonResult UploadJurnal(FormCollection form)
        {
            var isForceSave = form["ForceSaveData"] == "1";
            var Table = form["Table"];
            var uploadExecute = form["UploadExecute"];
            var isSimulate = uploadExecute == "0";
            var FiscalyearRun = form["FiscalYearRun"];
            var FiscalPeriodRun = form["FiscalPeriodRun"];
            var CompanyID = form["CompanyID"];

            var uploadedExtensions = new[] { "xls", "xlsx" };
            HttpPostedFileBase file = Request.Files["File"];

            string token = SessionConfig.Token;
            var jsonResult = new JsonResult();

            if (file != null)
            {
                var fileExtension = Path.GetExtension(file.FileName);
                if (uploadedExtensions.Contains(fileExtension.ToLower().TrimStart('.')))
                {
                    var defFileName = Guid.NewGuid().ToString();
                    var tmpFilePath =
                        ConfigurationSettings.AppSettings["UploadFolder"] +
                        defFileName;

                    if (ConfigurationSettings.AppSettings["UsingWebFolderFile"] == "1")
                    {
                        string webFolderPath = HttpContext.Server.MapPath("/Uploads");
                        tmpFilePath = Path.Combine(webFolderPath, defFileName);
                    }
                    try
                    {

                        //create and save temporary physical file
                        var fileName = tmpFilePath;
                        if (!tmpFilePath.Contains(".xls")) { fileName = tmpFilePath + ".xls"; tmpFilePath = fileName; }
                        file.SaveAs(fileName);
                        if (System.IO.File.Exists(fileName))
                        {
                            //api
                            string fileNameApi = "Upload.asmx";
                            string method = "UploadJurnal";
                            string p_params = "tableName=" + HttpUtility.UrlEncode(Table) + "&tmpFilePath=" + tmpFilePath + "&Token=" + token + "&forceAction=" + isForceSave
                                + "&simulate=" + isSimulate + "&OutputType=JSON&CompanyID=" + HttpUtility.UrlEncode(CompanyID) + "&FiscalYearRun=" + HttpUtility.UrlEncode(FiscalyearRun) + "&FiscalPeriodRun=" + HttpUtility.UrlEncode(FiscalPeriodRun);
                            jsonResult = Json(SOAHelper.InvokeWebService(
                              ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + fileNameApi
                              , method, p_params));

                            //delete physical file
                            FileInfo fileF = new FileInfo(fileName);
                            fileF.Delete();
                        }
                    }
                    catch (Exception e)
                    {
                        if (System.IO.File.Exists(tmpFilePath)) System.IO.File.Delete(tmpFilePath);
                        jsonResult = Json(new SolreraResult { success = false, message = GetMessage.GetMessageWithParam("000005", SessionConfig.LangId, e.Message) });
                    }
                }
            }

            return jsonResult;
        }
        /// <summary>
        /// Only this upload action is limited to POST, and it sends just the table, path, token and
        /// the two flags, with no company or fiscal fields.
        /// </summary>
        [HttpPost]
        public JsonResult UploadInitPayCumm(FormCollection form)
        {
            var isForceSave = form["ForceSaveData"] == "1";

            var Table = form["Table"];

            var uploadExecute = form["UploadExecute"];
            var isSimulate = uploadExecute == "0";

            var uploadedExtensions = new[] { "xls", "xlsx" };
            HttpPostedFileBase file = Request.Files["File"];

            string token = SessionConfig.Token;
            var result = new SolreraMessage();
            var resultOut = new SolreraResult();
            var resultUploadOut = new UploadResult();
            var jsonResult = new JsonResult();

            if (file != null)
            {
                var fileExtension = Path.GetExtension(file.FileName);
                if (uploadedExtensions.Contains(fileExtension.ToLower().TrimStart('.')))
                {
                    //save temporary physical file
                    var defFileName = Guid.NewGuid().ToString();
                    var tmpFilePath =
                        ConfigurationSettings.AppSettings["UploadFolder"] +
                        defFileName;

                    if (ConfigurationSettings.AppSettings["UsingWebFolderFile"] == "1")
                    {
                        string webFolderPath = HttpContext.Server.MapPath("/Uploads");
                        tmpFilePath = Path.Combine(webFolderPath, defFileName);
                    }

                    try
                    {

                        //create and save temporary physical file
                        var fileName = tmpFilePath;
                        if (!tmpFilePath.Contains(".xls")) { fileName = tmpFilePath + ".xls"; tmpFilePath = fileName; }

                        file.SaveAs(fileName);
                        if (System.IO.File.Exists(fileName))
                        {
                            //api
                            string fileNameApi = "Upload.asmx";
                            string method = "UploadInitPayCumm";
                            string p_params = "tableName=" + HttpUtility.UrlEncode(Table) + "&tmpFilePath=" + tmpFilePath + "&Token=" + token + "&forceAction=" + isForceSave
                                + "&simulate=" + isSimulate + "&OutputType=JSON";
                            jsonResult = Json(SOAHelper.InvokeWebService(
                              ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + fileNameApi
                              , method, p_params));

                            //delete physical file
                            FileInfo fileF = new FileInfo(fileName);
                            fileF.Delete();
                        }
                    }
                    catch (Exception e)
                    {
                        if (System.IO.File.Exists(tmpFilePath)) System.IO.File.Delete(tmpFilePath);
                        jsonResult = Json(new SolreraResult { success = false, message = GetMessage.GetMessageWithParam("000005", SessionConfig.LangId, e.Message) });
                    }
                }
            }

            return jsonResult;
        }
    }
}
