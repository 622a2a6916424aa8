/*
 * Drives report viewing and payslip download. SetParamReport and ViewReportInline work as a pair
 * through the ASP.NET session. The first looks up a report's active parameter names with
 * Report.asmx GetReportParam and stores each posted value in Session under that name. The second
 * looks up the report catalog, moves the same names from Session into ViewData for the
 * ReportGeneral view, and removes them. DownloadReport fetches a rendered PDF from a report
 * server, encrypts it with a password from GetPaySlipPassword, and sends it as an attachment.
 */
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.Web;
using SoldeVex.PriveBex.Web.Util;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;

using iTextSharp.text.pdf;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class ReportController : BaseAuthController
    {
        // GET: /Report/
        public ActionResult Index()
        {
          // Returns the plain text "Test" and no view.
          return Content("Test");
        }

        [HttpPost]
        public ActionResult SetParamReport(FormCollection form)
        {
            var solreraResult = new SolreraResult();
            var Token = SessionConfig.Token;

            var fieldNames = new List<string>();

            // Absent or empty form values are normalised to "", so the checks below only need to
            // compare against "".
            var reportid = (string.IsNullOrEmpty(form["ReportID"])) ? "" : form["ReportID"];
          
            var report_param_parent = (string.IsNullOrEmpty(form["report_param_parent"])) ? "" : form["report_param_parent"];
            var selection_typeid = (string.IsNullOrEmpty(form["selection"])) ? "" : form["selection"];

            // Criteria are comma-separated name[=]value pairs. ReportID 12 with parent 3 and
            // selection 2 becomes
            // "ReportID[=]12,IsActive[=]1,ReportParamParent[=]3,SelectionType[=]2".
            var criteria = "ReportID[=]" + reportid + ",IsActive[=]1";

            if (report_param_parent != "")
            {
                criteria = criteria + ",ReportParamParent[=]" + report_param_parent;
            }

            if (selection_typeid != "")
            {
                criteria = criteria + ",SelectionType[=]" + selection_typeid;
            }

            try
            {
                var svc = "Report.asmx";
                var method = "GetReportParam";
                var param = "param=" + criteria + "&Token=" + Token + "&OutputType=JSON";
                var result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
                // The service reply is wrapped in a JsonResult, then serialized and deserialized
                // into a SolreraResult so that its data field can be read.
                string jsonresult = JsonConvert.SerializeObject(result.Data);
                var xfinalresult = JsonConvert.DeserializeObject<SolreraResult>(jsonresult);

                // Each row is then read by column name, and FieldName holds the report parameter
                // name.
                var data = ServiceDictionary.Instance.DeserializeDictionary(xfinalresult.data);
              

                if (data.Count() > 0)
                {
                    foreach (var d in data)
                    {
                        fieldNames.Add(d["FieldName"].ToString());
                    }
                }
                else
                {
                    // With no parameter rows, fieldNames stays empty, so the block below is
                    // skipped and the not-found failure is what the client receives.
                    solreraResult.success = false;
                    solreraResult.message.text = "Report ID is not found";
                }

                if (fieldNames.Count() > 0)
                {
                    foreach (var fieldName in fieldNames)
                    {
                        // A parameter that was not posted is stored as "" rather than left unset.
                        // ViewReportInline therefore sees a value for every name listed here.
                        Session[fieldName] = (string.IsNullOrEmpty(form[fieldName])) ? "" : form[fieldName];
                    }


                    // The export flag is stored only when posted, and ViewReportInline defaults it
                    // to "1" otherwise.
                    if (!string.IsNullOrEmpty(form["ExportReport"])) Session["export_report"] = form["ExportReport"];


                    // On success the client gets an empty data array. The real payload has gone
                    // into Session for the next request.
                    solreraResult.data = new ArrayList();
                    solreraResult.success = true;
                    
                }
            }
            catch (Exception ex)
            {
                solreraResult.success = false;
                solreraResult.message.text = ex.Message;
            }

            return base.Json(solreraResult, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// The id and selectiontype values come from the route or query string and must match those
        /// used with SetParamReport, so that the same parameter names are found in Session.
        /// </summary>
        public ActionResult ViewReportInline(string id, string selectiontype)
        {

            // The found flag alone chooses between the view and a plain-text error. It is set as
            // soon as a catalog row exists, so an exception in the later steps still ends in the
            // view, with ViewData only partly filled.
            var found = false;// false jika tidak ditemukan
            var arrParam = new List<string>();

            var solreraResult = new SolreraMessage();
            var Token = SessionConfig.Token;

            var rep_title = string.Empty;
            var rep_location = string.Empty;
            var rep_api = string.Empty;

            try
            {
                //get data rdl

                var criteria = "ReportID[=]" + id;

                var svc = "Report.asmx";
                var method = "GetReportCatalog";
                var param = "param=" +criteria + "&Token=" + Token + "&OutputType=JSON";
                var result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
                string jsonresult = JsonConvert.SerializeObject(result.Data);
                var xfinalresult = JsonConvert.DeserializeObject<SolreraResult>(jsonresult);

                var data = ServiceDictionary.Instance.DeserializeDictionary(xfinalresult.data);

                if (data.Count() > 0)
                {
                    found = true;            
                    // Only the first catalog row is used, and its RdlName becomes the report
                    // location passed to the view.
                    rep_title = data.First()["HeaderTitle"].ToString();
                    rep_location = data.First()["RdlName"].ToString();

                    //get parameter report 
                    //update 29/04/16 - ditambahkan parameter selection_type
                    var criteria_param = "ReportID[=]" + id+ ",IsActive[=]1,SelectionType[=]" + selectiontype;

                    var svc_rep = "Report.asmx";
                    var method_rep = "GetReportParam";
                    var param_rep = "param=" + criteria_param + "&Token=" + Token + "&OutputType=JSON";
                    // Unlike SetParamReport, SelectionType is always added here. A null
                    // selectiontype therefore produces "SelectionType[=]" with no value.
                    var result_rep = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc_rep, method_rep, param_rep));
                    string jsonresult_rep = JsonConvert.SerializeObject(result_rep.Data);
                    var xfinalresult_rep = JsonConvert.DeserializeObject<SolreraResult>(jsonresult_rep);

                    var data_rep = ServiceDictionary.Instance.DeserializeDictionary(xfinalresult_rep.data);
                    if (data_rep.Count() > 0)
                    {
                        foreach (var d in data_rep)
                        {
                            arrParam.Add(d["FieldName"].ToString());
                        }
                    }

                    //code -one time execute
                    ViewData["post_param"] = "1"; //one time for every module it must be isset

                    // Parameters are keyed by the FieldName values from GetReportParam. The order
                    // in the dictionary follows the service's row order.
                    var report_param_ = new Dictionary<string, object>();
                    foreach (string _key in arrParam)
                    {
                        // Each value is read once and then removed from Session. Opening the
                        // report again without a new SetParamReport call gives "" for every
                        // parameter.
                        if (Session[_key] != null)
                        {
                            report_param_[_key] = Session[_key].ToString();

                            //remove session
                            Session.Remove(_key);
                        }
                        else
                        {
                            report_param_[_key] = "";//param session not in  module- it can be disabled for testing
                        }

                        //Testing -sample
                        if (_key.CompareTo("key1") == 0)
                        {
                            report_param_["key1"] = "scriberion";
                        }

                        if (_key.CompareTo("key2") == 0)
                        {
                            report_param_["key2"] = "triadblank";
                        }
                    }

                    // Export defaults to "1" and is replaced by the value SetParamReport stored.
                    // That stored value is also consumed once.
                    ViewData["export_report"] = "1";

                    if (Session["export_report"] != null)
                    {
                        ViewData["export_report"] = Session["export_report"];
                        Session.Remove("export_report");
                    }

                    ViewData["params"] = report_param_;
                    ViewData["report"] = rep_location;
                }
                else
                {
                    solreraResult.text = "Report catalog null";
                }
            }
            catch(Exception ex)
            {
                solreraResult.text = ex.Message;
            }

            if (found)
            {
                // ViewData carries params, report, post_param and export_report to the
                // ReportGeneral view.
                return View("ReportGeneral", ViewData);
            }
            else
            {
                // The text is either "Report catalog null" or the message of an exception caught
                // above.
                return Content(solreraResult.text);
            }
           
            
        }

        

        /// <summary>
        /// Copies the whole stream into a byte array in 32 KB chunks until Read returns zero or
        /// less. The input stream is left open.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[32768];
            using (MemoryStream ms = new MemoryStream())
            {
                while (true)
                {
                    int read = input.Read(buffer, 0, buffer.Length);
                    if (read <= 0)
                        return ms.ToArray();
                    ms.Write(buffer, 0, read);
                }
            }
        }

        public ActionResult DownloadReport(string id)
        {
            //dari file store procedure 

            var empid = "";
            var paycode = "";
            var mcode = "";
            var reportPath = "ESS_Payslip_";
            var strUsername = ConfigurationManager.AppSettings["rvu"];
            var strPassword = ConfigurationManager.AppSettings["rvp"];

            var strReportServer = ConfigurationManager.AppSettings["SvcUrlReport"];
            var ReportServerUrlFormat = ConfigurationManager.AppSettings["SvcUrlReportSummary"];

            // The id must hold three underscore-separated parts, for example "E01_P05_K9", giving
            // empid E01, paycode P05 and mcode K9. RemoveEmptyEntries turns "E01__K9" into two
            // parts, and then docIDArray[2] throws outside the try block.
            string[] docIDArray = id.Split(new[] { "_" }, StringSplitOptions.RemoveEmptyEntries);

            empid = docIDArray[0];
            paycode = docIDArray[1];
            mcode = docIDArray[2];

            // Asks the report server to render the payslip report as PDF for the employee and
            // period, with UserID and Kode sent empty.
            string paramValues = "CRPTESSPAYSLIPGROUP&rs:Command=Render&rs:format=PDF&EmployeeID=" + empid + "&Period=" + paycode + "&UserID=&Kode=";
            // The concatenated URL is used as a format string. A brace in the settings or the id
            // would make string.Format throw.
            string url = string.Format(strReportServer+"?"+ ReportServerUrlFormat + paramValues);
            
            byte[] result = new byte[] { };
            HttpWebResponse response = null;
            try
            {
                HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);
                myReq.PreAuthenticate = true;
                // The report server is called with the account named by the rvu and rvp app
                // settings. PreAuthenticate sends those credentials on later requests to the same
                // URI without waiting for a challenge.
                myReq.Credentials = new NetworkCredential(strUsername, strPassword);
                response = (HttpWebResponse)myReq.GetResponse();

                Stream responseStream = response.GetResponseStream();
                result = ReadFully(responseStream);


                var password = "";

                var svc = "Report.asmx";
                var method = "GetPaySlipPassword";

                // The password is looked up by employee and the third id part. If no row is
                // returned, password stays "" and the PDF is encrypted with an empty password.
                var param = "EmployeeID=" + empid + "&Kode=" + mcode + "&OutputType=JSON";
                var xresult = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
                string jsonresult = JsonConvert.SerializeObject(xresult.Data);
                var xfinalresult = JsonConvert.DeserializeObject<SolreraResult>(jsonresult);

                var data_password = ServiceDictionary.Instance.DeserializeDictionary(xfinalresult.data);

                if (data_password.Count() > 0)
                {
                    var itempass = data_password.FirstOrDefault();
                    password = itempass["Hasil"].ToString();

                }

                using (MemoryStream pdfReader = new MemoryStream(result))
                using (MemoryStream target = new MemoryStream())
                {
                    PdfReader reader = new PdfReader(pdfReader);

                    // The same string serves as both the user and the owner password, with strong
                    // encryption. Only screen-reader access is granted as a permission.
                    iTextSharp.text.pdf.PdfEncryptor.Encrypt(reader, target, true, password, password, PdfWriter.ALLOW_SCREENREADERS);

                    result = target.ToArray();

                }

                //NOTE: it is important to close response streams
                response.Close();
            }
            catch (WebException ex)
            {
                // Only WebException is handled here. The client gets just ex.Message as plain
                // content, while failures from PDF parsing or the password lookup propagate out of
                // the action.
                String errorResponse = ex.Response != null ? new StreamReader(ex.Response.GetResponseStream()).ReadToEnd() : string.Empty;
                if (ex.Response != null) ex.Response.Close();
                return Content(ex.Message);
            }
            finally
            {
                // The finally block closes the response on every path, including after the
                // explicit Close above.
                if (response != null) response.Close();
            }

            HttpContextBase objHttpContextBase = this.ControllerContext.HttpContext;
            objHttpContextBase.Response.Clear();
            // The download is named ESS_Payslip_ followed by the employee ID and .pdf. Clearing
            // the response and disabling caching keep earlier output and stale copies out of the
            // file.
            objHttpContextBase.Response.AddHeader("content-disposition", "attachment;filename=" + reportPath + empid + ".pdf");
            objHttpContextBase.Response.Charset = "";
            objHttpContextBase.Response.Cache.SetCacheability(HttpCacheability.NoCache);
             
            // Sent as a generic binary stream, so browsers save the file rather than display it.
            return File(result, "application/octet-stream");
        }
    }
}
