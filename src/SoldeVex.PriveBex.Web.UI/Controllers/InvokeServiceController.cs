/*
 * Forwards client requests to back-end web services and handles spreadsheet uploads for
 * master-data import. Initialize checks the license state and builds the session wrapper that
 * actions read the token and language from. Invoke relays any service and method named by the
 * client. The upload actions share one pipeline. Each one checks the file extension and saves the
 * file under a new GUID name. It then passes the saved path, with the token and flags, to a web
 * service (or, in UploadMasterDataNew, to Development.Instance) and deletes the file. On any
 * exception it deletes the file and returns message 000005 built from the exception text.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Configuration;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Web.BusinessComponent;
using SoldeVex.PriveBex.Core.Application;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Web.Util;
namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    /// <summary>
    /// Derives from Controller directly; the license check and session wrapper are set up in
    /// Initialize below.
    /// </summary>
    public class InvokeServiceController : Controller
    {
        /// <summary>
        /// Assigned only when the application is licensed; every upload action reads it, so on the
        /// unlicensed path they depend on the redirect stopping the request.
        /// </summary>
        public SessionConfig SessionConfig;

        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            base.Initialize(requestContext);

            // Unlicensed requests are sent to the Info page; Response.Redirect with a single
            // argument ends the response, so the action is normally not run.
            if (!WebState.Licensed)
            {
                requestContext.HttpContext.Response.Redirect("/Info");
            }
            else
                SessionConfig = new SessionConfig(requestContext.HttpContext.Session, requestContext.HttpContext.Request);
        }

        /// <summary>
        /// Default Action Method
        /// </summary>
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Action untuk Memanggil Web Service
        /// </summary>
        [HttpPost]
        public JsonResult Invoke(string serviceName, string methodName, string parameter)
        {
            // The service name is appended to the WebServiceApiUrl2 base address and the parameter
            // string is passed through unchanged, so the caller must include the token and any
            // encoding itself; the single-argument Json overload uses DenyGet, matching the
            // HttpPost attribute.
            return Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, parameter));
        }

        public JsonResult UploadMasterData(FormCollection form)
        {
            // ForceSaveData must be exactly 1 to force. simulate is true for UploadExecute 0 and
            // false for any other value, including a missing field. Both booleans are later
            // concatenated as True or False.
            bool forceAction = form["ForceSaveData"] == "1";
            string tableName = form["Table"];
            string sExecute = form["UploadExecute"];
            bool simulate = sExecute == "0";
            string[] allowedExtensions = new[] { "xls", "xlsx" };
            // A missing file skips everything below.
            var file = Request.Files["File"];
            // The token is read before the file is checked, so it is taken from session even when
            // no import happens.
            string Token = SessionConfig.Token;

            JsonResult jr = new JsonResult();

            if (file != null)
            {
                var fileExtension = Path.GetExtension(file.FileName);

                // The extension test ignores case and the leading dot: a file named Data.XLSX
                // gives .XLSX, then xlsx, which is allowed. A name with no extension gives an
                // empty string and is rejected.
                if (allowedExtensions.Contains(fileExtension.ToLower().TrimStart('.')))
                {
                    // A fresh GUID name keeps concurrent uploads from overwriting each other and
                    // drops the client's file name.
                    string newFileName = Guid.NewGuid().ToString();

                    // The UploadFolder setting is joined by plain concatenation, so it needs its
                    // own trailing separator; setting UsingWebFolderFile to 1 uses the site's
                    // Uploads folder instead.
                    string filePath = ConfigurationSettings.AppSettings["UploadFolder"] + newFileName;
                    if (ConfigurationSettings.AppSettings["UsingWebFolderFile"] == "1")
                    {
                        string serverPath = HttpContext.Server.MapPath("/Uploads");
                        filePath = Path.Combine(serverPath, newFileName);
                    }
                    
                    try
                    {
                        string newFilePath = filePath;
                        // The check looks at the whole path, so the GUID file normally gets .xls
                        // appended even for an .xlsx upload. filePath is updated too, so the catch
                        // below deletes the file that was actually saved. A folder path that
                        // already contains .xls skips the suffix.
                        if (!filePath.Contains(".xls"))
                        {
                            newFilePath = filePath + ".xls";
                            filePath = newFilePath;
                        }
                        file.SaveAs(newFilePath);

                        // When the saved file cannot be found, nothing is imported and the empty
                        // JsonResult is returned.
                        if (System.IO.File.Exists(newFilePath))
                        {
                            // execute import code here
                            string serviceName = "Element.asmx";
                            string methodName = "UploadMasterData";

                            // Only the table name is URL-encoded. The service receives the
                            // server-side path of the saved file, not its contents, so it must be
                            // able to open that path.
                            string sb = "tableName=" + HttpUtility.UrlEncode(tableName) +
                                    "&tmpFilePath=" + filePath +
                                    "&Token=" + Token +
                                    "&forceAction=" + forceAction +
                                    "&simulate=" + simulate +
                                    "&OutputType=JSON";

                            

                            jr = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, sb));

                            // The file is removed once the service has answered. If this delete
                            // throws, the catch replaces the service's result with the error
                            // message.
                            FileInfo fi = new FileInfo(newFilePath);
                            fi.Delete();
                        }
                        else
                        {
                            
                        }
                    }
                    catch (Exception ex)
                    {
                        // Removes the temporary file whether the save, the service call or the
                        // delete failed. It then reports message 000005 in the session language,
                        // with the exception text as its parameter.
                        if (System.IO.File.Exists(filePath)) System.IO.File.Delete(filePath);
                        jr = Json(new SolreraResult { success = false, message = GetMessage.GetMessageWithParam("000005", SessionConfig.LangId, ex.Message) });
                    }
                }
            }

            // Any path that did not assign jr returns a JsonResult with no data, which writes an
            // empty response body.
            return jr;
        }

        /// <summary>
        /// Follows the same save, check and delete steps as UploadMasterData, but imports
        /// in-process through Development.Instance.UploadMasterDataNew and returns its
        /// SolreraResult.
        /// </summary>
        public JsonResult UploadMasterDataNew(FormCollection form)
        {
            bool forceAction = form["ForceSaveData"] == "1";
            string tableName = form["Table"];
            string sExecute = form["UploadExecute"];
            bool simulate = sExecute == "0";
            string[] allowedExtensions = new[] { "xls", "xlsx" };
            var file = Request.Files["File"];

            JsonResult jr = new JsonResult();
            // Returned as constructed when there is no file, the extension is rejected or the
            // saved file is missing, so the caller gets an empty result object rather than an
            // empty response.
            SolreraResult mr = new SolreraResult();

            if (file != null)
            {
                var fileExtension = Path.GetExtension(file.FileName);

                if (allowedExtensions.Contains(fileExtension.ToLower().TrimStart('.')))
                {
                    string newFileName = Guid.NewGuid().ToString();

                    string filePath = ConfigurationSettings.AppSettings["UploadFolder"] + newFileName;
                    if (ConfigurationSettings.AppSettings["UsingWebFolderFile"] == "1")
                    {
                        string serverPath = HttpContext.Server.MapPath("/Uploads");
                        filePath = Path.Combine(serverPath, newFileName);
                    }

                    try
                    {
                        string newFilePath = filePath;
                        if (!filePath.Contains(".xls"))
                        {
                            newFilePath = filePath + ".xls";
                            filePath = newFilePath;
                        }
                        file.SaveAs(newFilePath);

                        if (System.IO.File.Exists(newFilePath))
                        {
                            // filePath and newFilePath are equal here; the token comes from the
                            // session and the flags are passed as booleans rather than text.
                            mr = Development.Instance.UploadMasterDataNew(tableName, filePath, SessionConfig.Token, forceAction, simulate);
                                           
                            FileInfo fi = new FileInfo(newFilePath);
                            fi.Delete();
                        }
                        else
                        {

                        }
                    }
                    catch (Exception ex)
                    {
                        if (System.IO.File.Exists(filePath)) System.IO.File.Delete(filePath);
                        // Only success and message are set; other fields keep whatever the result
                        // already held, including an import result if the delete after it failed.
                        mr.success = false;
                        mr.message = GetMessage.GetMessageWithParam("000005", SessionConfig.LangId, ex.Message);
                    }
                }
            }

           

            // DenyGet is stated explicitly here; on a GET request, writing this result throws.
            return Json(mr, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Same pipeline as UploadMasterData, but no Table field is read or sent; the Element
        /// service's UploadMultiSheetMasterData method receives only the file path, token and
        /// flags.
        /// </summary>
        public JsonResult UploadMultiSheetMasterData(FormCollection form)
        {
            bool forceAction = form["ForceSaveData"] == "1";
            string sExecute = form["UploadExecute"];
            bool simulate = sExecute == "0";
            string[] allowedExtensions = new[] { "xls", "xlsx" };
            var file = Request.Files["File"];
            string Token = SessionConfig.Token;

            JsonResult jr = new JsonResult();

            if (file != null)
            {
                var fileExtension = Path.GetExtension(file.FileName);

                if (allowedExtensions.Contains(fileExtension.ToLower().TrimStart('.')))
                {
                    string newFileName = Guid.NewGuid().ToString();

                    string filePath = ConfigurationSettings.AppSettings["UploadFolder"] + newFileName;
                    if (ConfigurationSettings.AppSettings["UsingWebFolderFile"] == "1")
                    {
                        string serverPath = HttpContext.Server.MapPath("/Uploads");
                        filePath = Path.Combine(serverPath, newFileName);
                    }

                    try
                    {
                        string newFilePath = filePath;
                        if (!filePath.Contains(".xls"))
                        {
                            newFilePath = filePath + ".xls";
                            filePath = newFilePath;
                        }
                        file.SaveAs(newFilePath);

                        if (System.IO.File.Exists(newFilePath))
                        {
                            // execute import code here
                            string serviceName = "Element.asmx";
                            string methodName = "UploadMultiSheetMasterData";

                            // The path, token and flag values are concatenated as they are,
                            // without URL encoding.
                            string sb = "tmpFilePath=" + filePath +
                                    "&Token=" + Token +
                                    "&forceAction=" + forceAction +
                                    "&simulate=" + simulate +
                                    "&OutputType=JSON";

                            jr = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, sb));

                            FileInfo fi = new FileInfo(newFilePath);
                            fi.Delete();
                        }
                        else
                        {

                        }
                    }
                    catch (Exception ex)
                    {
                        if (System.IO.File.Exists(filePath)) System.IO.File.Delete(filePath);
                        jr = Json(new SolreraResult { success = false, message = GetMessage.GetMessageWithParam("000005", SessionConfig.LangId, ex.Message) });
                    }
                }
            }

            return jr;
        }

        /// <summary>
        /// Same pipeline as UploadMasterData, directed at the ORM service, with the posted Module
        /// value sent alongside the table name.
        /// </summary>
        public JsonResult UploadORMMasterData(FormCollection form)
        {
            bool forceAction = form["ForceSaveData"] == "1";
            string tableName = form["Table"];
            string sExecute = form["UploadExecute"];
            string module = form["Module"];
            bool simulate = sExecute == "0";
            string[] allowedExtensions = new[] { "xls", "xlsx" };
            var file = Request.Files["File"];
            string Token = SessionConfig.Token;

            JsonResult jr = new JsonResult();

            if (file != null)
            {
                var fileExtension = Path.GetExtension(file.FileName);

                if (allowedExtensions.Contains(fileExtension.ToLower().TrimStart('.')))
                {
                    string newFileName = Guid.NewGuid().ToString();

                    string filePath = ConfigurationSettings.AppSettings["UploadFolder"] + newFileName;
                    if (ConfigurationSettings.AppSettings["UsingWebFolderFile"] == "1")
                    {
                        string serverPath = HttpContext.Server.MapPath("/Uploads");
                        filePath = Path.Combine(serverPath, newFileName);
                    }

                    try
                    {
                        string newFilePath = filePath;
                        if (!filePath.Contains(".xls"))
                        {
                            newFilePath = filePath + ".xls";
                            filePath = newFilePath;
                        }
                        file.SaveAs(newFilePath);

                        if (System.IO.File.Exists(newFilePath))
                        {
                            // execute import code here
                            string serviceName = "ORM.asmx";
                            string methodName = "UploadORMMasterData";

                            // Table name and module are URL-encoded, so spaces or ampersands in
                            // them reach the service intact; a missing Module field is sent as an
                            // empty value.
                            string sb = "tableName=" + HttpUtility.UrlEncode(tableName) + "&Module=" + HttpUtility.UrlEncode(module) +
                                    "&tmpFilePath=" + filePath +
                                    "&Token=" + Token +
                                    "&forceAction=" + forceAction +
                                    "&simulate=" + simulate +
                                    "&OutputType=JSON";

                            jr = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, sb));

                            FileInfo fi = new FileInfo(newFilePath);
                            fi.Delete();
                        }
                        else
                        {

                        }
                    }
                    catch (Exception ex)
                    {
                        if (System.IO.File.Exists(filePath)) System.IO.File.Delete(filePath);
                        jr = Json(new SolreraResult { success = false, message = GetMessage.GetMessageWithParam("000005", SessionConfig.LangId, ex.Message) });
                    }
                }
            }

            return jr;
        }

        /// <summary>
        /// Identical to UploadORMMasterData except that the ORM service method called is
        /// UploadORMMDType.
        /// </summary>
        public JsonResult UploadORMMDType(FormCollection form)
        {
            bool forceAction = form["ForceSaveData"] == "1";
            string tableName = form["Table"];
            string sExecute = form["UploadExecute"];
            string module = form["Module"];
            bool simulate = sExecute == "0";
            string[] allowedExtensions = new[] { "xls", "xlsx" };
            var file = Request.Files["File"];
            string Token = SessionConfig.Token;

            JsonResult jr = new JsonResult();

            if (file != null)
            {
                var fileExtension = Path.GetExtension(file.FileName);

                if (allowedExtensions.Contains(fileExtension.ToLower().TrimStart('.')))
                {
                    string newFileName = Guid.NewGuid().ToString();

                    string filePath = ConfigurationSettings.AppSettings["UploadFolder"] + newFileName;
                    if (ConfigurationSettings.AppSettings["UsingWebFolderFile"] == "1")
                    {
                        string serverPath = HttpContext.Server.MapPath("/Uploads");
                        filePath = Path.Combine(serverPath, newFileName);
                    }

                    try
                    {
                        string newFilePath = filePath;
                        if (!filePath.Contains(".xls"))
                        {
                            newFilePath = filePath + ".xls";
                            filePath = newFilePath;
                        }
                        file.SaveAs(newFilePath);

                        if (System.IO.File.Exists(newFilePath))
                        {
                            // execute import code here
                            string serviceName = "ORM.asmx";
                            string methodName = "UploadORMMDType";

                            string sb = "tableName=" + HttpUtility.UrlEncode(tableName) + "&Module=" + HttpUtility.UrlEncode(module) +
                                    "&tmpFilePath=" + filePath +
                                    "&Token=" + Token +
                                    "&forceAction=" + forceAction +
                                    "&simulate=" + simulate +
                                    "&OutputType=JSON";

                            jr = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, sb));

                            FileInfo fi = new FileInfo(newFilePath);
                            fi.Delete();
                        }
                        else
                        {

                        }
                    }
                    catch (Exception ex)
                    {
                        if (System.IO.File.Exists(filePath)) System.IO.File.Delete(filePath);
                        jr = Json(new SolreraResult { success = false, message = GetMessage.GetMessageWithParam("000005", SessionConfig.LangId, ex.Message) });
                    }
                }
            }

            return jr;
        }
    }
}
