/*
 * Exposes HTTP endpoints that read form or query values, turn JSON text fields into lists of
 * dictionaries, and pass them to the `DataBase.Instance` and `Development.Instance` singletons or
 * to remote `.asmx` methods through `SOAHelper`. Results are wrapped as JSON, or sent as file
 * downloads for stored files, CSV exports and Excel exports. Per-user context (token, user name,
 * language) comes from `SessionConfig` on every call, and paths and limits come from
 * `appSettings`. File flows span several actions: `UploadFile` stores bytes in `SFILECATALOG`,
 * which `GetFileData` and `DownloadFile` read back. The export actions write `.xls` files under
 * `UploadFolder`, which the `DownloadFileExcel` actions then serve. The Excel and zip upload
 * actions save a temporary file, hand its path to a web service method, and then remove it.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using Microsoft.Reporting.WebForms;
using Newtonsoft.Json;
using SoldeVex.PriveBex.Core.Application;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.Web;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.ExportImportExcel;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Service.Core.Contract.Entity;
using SoldeVex.PriveBex.Web.BusinessComponent;
using SoldeVex.PriveBex.Web.UI;
using SoldeVex.PriveBex.Data.Element;
using SoldeVex.PriveBex.Business.ORM;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    /// <summary>
    /// Declares no fields, so every action is stateless apart from what `SessionConfig`,
    /// configuration and the backend singletons hold. Actions returning
    /// `JsonRequestBehavior.DenyGet` make MVC throw on GET requests, so clients must POST to them,
    /// while the `AllowGet` ones also accept GET.
    /// </summary>
    public class DevtController : BaseAuthController
    {
        /// <summary>
        /// Reads the table name, type and two JSON arrays from the posted form and forwards them
        /// with the session token. A missing or empty `header` or `structure` field becomes an
        /// empty list rather than null.
        /// </summary>
        public JsonResult AlterTable(FormCollection form)
        {
            SolreraResult result = new SolreraResult();
            string tableName = form["tableName"];
            string tableType = form["tableType"];
            string header = form["header"];
            string structure = form["structure"];

            // Starts as an empty list so the backend call always receives a non-null sequence; the
            // JSON is parsed only when the field has content.
            IEnumerable<Dictionary<string, object>> dataHeader = new List<Dictionary<string, object>>();
            if (!String.IsNullOrEmpty(header))
            {
                dataHeader = ServiceDictionary.Instance.DeserializeDictionary(header);
            }
            IEnumerable<Dictionary<string, object>> dataStructure = new List<Dictionary<string, object>>();
            if (!String.IsNullOrEmpty(structure))
            {
                dataStructure = ServiceDictionary.Instance.DeserializeDictionary(structure);
            }

            // The backend's result object is returned as-is, so its `success` and `message` reach
            // the client unchanged.
            result = DataBase.Instance.AlterTable(tableName, tableType, dataHeader, dataStructure, SessionConfig.Token);

            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Same input handling as `AlterTable`, but calls the backend's create operation instead of
        /// the alter one.
        /// </summary>
        public JsonResult CreateTable(FormCollection form)
        {
            SolreraResult result = new SolreraResult();
            string tableName = form["tableName"];
            string tableType = form["tableType"];
            string header = form["header"];
            string structure = form["structure"];

            IEnumerable<Dictionary<string, object>> dataHeader = new List<Dictionary<string, object>>();
            if (!String.IsNullOrEmpty(header))
            {
                dataHeader = ServiceDictionary.Instance.DeserializeDictionary(header);
            }
            IEnumerable<Dictionary<string, object>> dataStructure = new List<Dictionary<string, object>>();
            if (!String.IsNullOrEmpty(structure))
            {
                dataStructure = ServiceDictionary.Instance.DeserializeDictionary(structure);
            }

            result = DataBase.Instance.CreateTable(tableName, tableType, dataHeader, dataStructure, SessionConfig.Token);

            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Fetches menu entries from `Development.Instance` and always wraps them with `success =
        /// true`, so backend failures must surface as exceptions or an empty list, not through this
        /// flag.
        /// </summary>
        public JsonResult GetAllMenu(string MenuId, string MenuText, string MenuType, string LangId, string IsMenuGroup)
        {
            List<MenuContract> menus = Development.Instance.GetAllMenu(MenuId, MenuText, LangId, IsMenuGroup);

            var json = new { success = true, data = menus };
            return Json(json, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the home menu for the logged-in user, using the session language or English when
        /// the session language is an empty string.
        /// </summary>
        public JsonResult GenerateHomeMenu(string MenuId, string MenuType)
        {
            string sLangId = "";
            // Only an exact empty string triggers the English default; a null session language is
            // passed through unchanged.
            if ("" == SessionConfig.LangId)
            {
                sLangId = "EN";
            }
            else
            {
                sLangId = SessionConfig.LangId;
            }

            List<MenuContract> menus = Development.Instance.GenerateHomeMenu(MenuId, SessionConfig.UserName, sLangId, MenuType);

            var json = new { success = true, data = menus };
            return Json(json, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Virtual so derived controllers can override it. An empty `param` gives an empty
        /// parameter list, and each returned row is a string-to-string dictionary.
        /// </summary>
        public virtual JsonResult GetDataTable(string tableName, string param)
        {
            IEnumerable<Dictionary<string, object>> dataParam = new List<Dictionary<string, object>>();
            IEnumerable<Dictionary<string, string>> dataTable = new List<Dictionary<string, string>>();

            if (!String.IsNullOrEmpty(param))
            {
                dataParam = ServiceDictionary.Instance.DeserializeDictionary(param);
            }

            dataTable = DataBase.Instance.GetDataTable(tableName, dataParam);
            // Calling `ToList` enumerates the backend sequence here, before the JSON serializer
            // runs, so any query work or errors happen inside this action.
            List<Dictionary<string, string>> dataList = dataTable.ToList();

            var json = new { success = true, data = dataList };
            return Json(json, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Unlike `GetDataTable`, passes `param` to the backend as raw text without parsing it.
        /// Paging uses the client's `page`, `start` and `limit` directly, for example page 2 with
        /// limit 25 usually arriving as start 25.
        /// </summary>
        public virtual JsonResult GetDataTablePaging(string tableName, string param, int page, int start, int limit)
        {
            SolreraResult result = new SolreraResult();
            result = DataBase.Instance.GetDataTablePaging(tableName, param, page, start, limit);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Resolves a message by id in the session language, with English when that is an empty
        /// string, and passes `_params` through as raw text for the backend to apply.
        /// </summary>
        public JsonResult GetMessageData(string MessageId, string _params)
        {
            string sLangId = string.Empty;
            if ("" == SessionConfig.LangId)
            {
                sLangId = "EN";
            }
            else
            {
                sLangId = SessionConfig.LangId;
            }

            SolreraMessage message = DataBase.Instance.GetMessageData(MessageId, sLangId, _params);

            var json = new { success = true, data = message };
            return Json(json, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// An explicit `langId` wins; when it is null or empty the session language is used, with
        /// no English fallback here, unlike `GenerateHomeMenu`.
        /// </summary>
        public JsonResult GetRoot(string parent_id, string menutype, string langId)
        {
            if (String.IsNullOrEmpty(langId))
            {
                langId = SessionConfig.LangId;
            }

            List<MenuContract> menus = Development.Instance.GenerateMenu(parent_id, menutype, langId, SessionConfig.UserName);

            var json = new { success = true, data = menus };
            return Json(json, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Generic save for one table with optional detail rows. `action` must carry the numeric
        /// value of an `ActionSave` member, and a blank action returns an error without touching
        /// the backend.
        /// </summary>
        public JsonResult SaveTable(FormCollection form)
        {
            ActionSave action = ActionSave.Save;
            SolreraResult result = new SolreraResult();
            string tableName = form["tableName"];
            string header = form["data"];
            string headerDetail = form["dataDetail"];
            string sAction = form["action"];
            bool isAddDetail = false;

            IEnumerable<Dictionary<string, object>> data = new List<Dictionary<string, object>>();
            if (!String.IsNullOrEmpty(header))
            {
                data = ServiceDictionary.Instance.DeserializeDictionary(header);
            }
            IEnumerable<Dictionary<string, object>> dataDetail = new List<Dictionary<string, object>>();
            // `isAddDetail` becomes true only when `dataDetail` has text, even if that text parses
            // to an empty list, which tells the backend whether to process the detail rows.
            if (!String.IsNullOrEmpty(headerDetail))
            {
                dataDetail = ServiceDictionary.Instance.DeserializeDictionary(headerDetail);
                isAddDetail = true;
            }

            // `Convert.ToInt32` throws `FormatException` on non-numeric text, which escapes the
            // action. A numeric value is cast without checking that it names a defined
            // `ActionSave` member.
            if (!String.IsNullOrWhiteSpace(sAction))
            {
                action = (ActionSave)Convert.ToInt32(sAction);
                result = DataBase.Instance.SaveTable(tableName, isAddDetail, data, dataDetail, action, SessionConfig.Token);
            }
            else
            {
                // Writes to `result.message` directly, so a fresh `SolreraResult` must already
                // hold a message object at this point.
                result.success = false;
                result.message.type = MessageType.Error;
                result.message.text = "Action not assign";
            }

            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Like `SaveTable` but with no detail rows; it calls the backend's ORM save with fixed
        /// `false` flags and the parsed action.
        /// </summary>
        public JsonResult SaveMaintainORM(FormCollection form)
        {
            ActionSave action = ActionSave.Save;
            SolreraResult result = new SolreraResult();
            string tableName = form["tableName"];
            string header = form["data"];
            string sAction = form["action"];

            IEnumerable<Dictionary<string, object>> data = new List<Dictionary<string, object>>();
            if (!String.IsNullOrEmpty(header))
            {
                data = ServiceDictionary.Instance.DeserializeDictionary(header);
            }

            if (!String.IsNullOrWhiteSpace(sAction))
            {
                action = (ActionSave)Convert.ToInt32(sAction);
                result = DataBase.Instance.SaveMaintainORM(tableName, data, false, action, SessionConfig.Token, false, false);
            }
            else
            {
                result.success = false;
                result.message.type = MessageType.Error;
                result.message.text = "Action not assign";
            }

            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Collects four independent JSON sections (header, route, accomodation, cost); any missing
        /// one is sent as an empty list, and all four go to one backend call.
        /// </summary>
        public JsonResult SaveTravelMaintenance(FormCollection form)
        {
            SolreraResult result = new SolreraResult();
            string header = form["header"];
            string route = form["route"];
            string accomodation = form["accomodation"];
            string cost = form["cost"];

            IEnumerable<Dictionary<string, object>> dataHeader = new List<Dictionary<string, object>>();
            IEnumerable<Dictionary<string, object>> dataRoute = new List<Dictionary<string, object>>();
            IEnumerable<Dictionary<string, object>> dataAccomodation = new List<Dictionary<string, object>>();
            IEnumerable<Dictionary<string, object>> dataCost = new List<Dictionary<string, object>>();

            if (!String.IsNullOrEmpty(header))
            {
                dataHeader = ServiceDictionary.Instance.DeserializeDictionary(header);
            }
            if (!String.IsNullOrEmpty(route))
            {
                dataRoute = ServiceDictionary.Instance.DeserializeDictionary(route);
            }
            if (!String.IsNullOrEmpty(accomodation))
            {
                dataAccomodation = ServiceDictionary.Instance.DeserializeDictionary(accomodation);
            }
            if (!String.IsNullOrEmpty(cost))
            {
                dataCost = ServiceDictionary.Instance.DeserializeDictionary(cost);
            }

            result = DataBase.Instance.SaveTravelMaintenance(dataHeader, dataRoute, dataAccomodation, dataCost, false, false, SessionConfig.Token);

            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Deletes a travel record identified only by its header rows; the other sections are not
        /// sent.
        /// </summary>
        public JsonResult DeleteTravelMaintenance(FormCollection form)
        {
            SolreraResult result = new SolreraResult();
            string header = form["header"];

            IEnumerable<Dictionary<string, object>> dataHeader = new List<Dictionary<string, object>>();
            if (!String.IsNullOrEmpty(header))
            {
                dataHeader = ServiceDictionary.Instance.DeserializeDictionary(header);
            }

            result = DataBase.Instance.DeleteTravelMaintenance(dataHeader, false, false, SessionConfig.Token);

            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Parses four loan sections and requires a numeric `action`. Without one, no backend call
        /// is made and an error result is returned.
        /// </summary>
        public JsonResult SaveLoanMaintenance(FormCollection form)
        {
            ActionSave action = ActionSave.Save;
            SolreraResult result = new SolreraResult();
            string header = form["header"];
            string payment = form["payment"];
            string regular = form["regular"];
            string balance = form["balance"];
            string sAction = form["action"];

            IEnumerable<Dictionary<string, object>> dataPayment = new List<Dictionary<string, object>>();
            IEnumerable<Dictionary<string, object>> dataRegular = new List<Dictionary<string, object>>();
            IEnumerable<Dictionary<string, object>> dataBalance = new List<Dictionary<string, object>>();
            IEnumerable<Dictionary<string, object>> dataHeader = new List<Dictionary<string, object>>();

            if (!String.IsNullOrEmpty(header))
            {
                dataHeader = ServiceDictionary.Instance.DeserializeDictionary(header);
            }
            if (!String.IsNullOrEmpty(payment))
            {
                dataPayment = ServiceDictionary.Instance.DeserializeDictionary(payment);
            }
            if (!String.IsNullOrEmpty(regular))
            {
                dataRegular = ServiceDictionary.Instance.DeserializeDictionary(regular);
            }
            if (!String.IsNullOrEmpty(balance))
            {
                dataBalance = ServiceDictionary.Instance.DeserializeDictionary(balance);
            }

            // Same action rule as `SaveTable`: whitespace-only text counts as missing, and
            // non-numeric text throws.
            if (!String.IsNullOrWhiteSpace(sAction))
            {
                action = (ActionSave)Convert.ToInt32(sAction);
                result = DataBase.Instance.SaveLoanMaintenance(dataHeader, dataPayment, dataRegular, dataBalance, false, false, SessionConfig.Token, action);
            }
            else
            {
                result.success = false;
                result.message.type = MessageType.Error;
                result.message.text = "Action not assign";
            }

            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Delete counterpart to `SaveLoanMaintenance`; only header rows identify what the backend
        /// removes.
        /// </summary>
        public JsonResult DeleteLoanMaintenance(FormCollection form)
        {
            SolreraResult result = new SolreraResult();
            string header = form["header"];

            IEnumerable<Dictionary<string, object>> dataHeader = new List<Dictionary<string, object>>();
            if (!String.IsNullOrEmpty(header))
            {
                dataHeader = ServiceDictionary.Instance.DeserializeDictionary(header);
            }

            result = DataBase.Instance.DeleteLoan(dataHeader, false, false, SessionConfig.Token);

            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Header-plus-detail save for claims. Either part may be empty, but the action must be
        /// present and numeric before `SaveClaim` runs.
        /// </summary>
        public JsonResult SaveClaimMedical(FormCollection form)
        {
            SolreraResult result = new SolreraResult();
            ActionSave action = ActionSave.Save;
            string header = form["header"];
            string detail = form["detail"];
            string sAction = form["action"];

            IEnumerable<Dictionary<string, object>> dataHeader = new List<Dictionary<string, object>>();
            IEnumerable<Dictionary<string, object>> dataDetail = new List<Dictionary<string, object>>();

            if (!String.IsNullOrEmpty(header))
            {
                dataHeader = ServiceDictionary.Instance.DeserializeDictionary(header);
            }
            if (!String.IsNullOrEmpty(detail))
            {
                dataDetail = ServiceDictionary.Instance.DeserializeDictionary(detail);
            }

            if (!String.IsNullOrWhiteSpace(sAction))
            {
                action = (ActionSave)Convert.ToInt32(sAction);
                result = DataBase.Instance.SaveClaim(dataHeader, dataDetail, false, false, SessionConfig.Token, action);
            }
            else
            {
                result.success = false;
                result.message.type = MessageType.Error;
                result.message.text = "Action not assign";
            }

            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Deletes a claim using only its header rows and the session token.
        /// </summary>
        public JsonResult DeleteClaim(FormCollection form)
        {
            SolreraResult result = new SolreraResult();
            string header = form["header"];

            IEnumerable<Dictionary<string, object>> dataHeader = new List<Dictionary<string, object>>();
            if (!String.IsNullOrEmpty(header))
            {
                dataHeader = ServiceDictionary.Instance.DeserializeDictionary(header);
            }

            result = DataBase.Instance.DeleteClaim(dataHeader, false, false, SessionConfig.Token);

            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Same shape as `SaveClaimMedical` but routed to `SaveMedical`.
        /// </summary>
        public JsonResult SaveMedical(FormCollection form)
        {
            SolreraResult result = new SolreraResult();
            ActionSave action = ActionSave.Save;
            string header = form["header"];
            string detail = form["detail"];
            string sAction = form["action"];

            IEnumerable<Dictionary<string, object>> dataHeader = new List<Dictionary<string, object>>();
            IEnumerable<Dictionary<string, object>> dataDetail = new List<Dictionary<string, object>>();

            if (!String.IsNullOrEmpty(header))
            {
                dataHeader = ServiceDictionary.Instance.DeserializeDictionary(header);
            }
            if (!String.IsNullOrEmpty(detail))
            {
                dataDetail = ServiceDictionary.Instance.DeserializeDictionary(detail);
            }

            if (!String.IsNullOrWhiteSpace(sAction))
            {
                action = (ActionSave)Convert.ToInt32(sAction);
                result = DataBase.Instance.SaveMedical(dataHeader, dataDetail, false, false, SessionConfig.Token, action);
            }
            else
            {
                result.success = false;
                result.message.type = MessageType.Error;
                result.message.text = "Action not assign";
            }

            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Delete counterpart to `SaveMedical`, again keyed only by header rows.
        /// </summary>
        public JsonResult DeleteMedical(FormCollection form)
        {
            SolreraResult result = new SolreraResult();
            string header = form["header"];

            IEnumerable<Dictionary<string, object>> dataHeader = new List<Dictionary<string, object>>();
            if (!String.IsNullOrEmpty(header))
            {
                dataHeader = ServiceDictionary.Instance.DeserializeDictionary(header);
            }

            result = DataBase.Instance.DeleteMedical(dataHeader, false, false, SessionConfig.Token);

            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Forwards every field as raw text, so date and year parsing happens in the backend.
        /// `AddBy` is taken from the form rather than from the session user.
        /// </summary>
        public JsonResult GenerateWSCalender(FormCollection form)
        {
            string workSchedule = form["WorkSchedule"];
            string country = form["Country"];
            string addBy = form["AddBy"];
            string year = form["Year"];
            string startDate = form["StartDate"];
            string endDate = form["EndDate"];

            SolreraResult result = new SolreraResult();
            result = DataBase.Instance.GenerateWSCalender(workSchedule, country, addBy, year, startDate, endDate, SessionConfig.Token);

            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Reads calendar entries for a schedule and country; unlike the generate call, no session
        /// token is passed.
        /// </summary>
        public JsonResult LoadWSCalender(FormCollection form)
        {
            string workSchedule = form["WorkSchedule"];
            string country = form["Country"];

            SolreraResult result = new SolreraResult();
            result = DataBase.Instance.LoadWSCalender(workSchedule, country);

            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Collects the quota criteria as raw strings; empty or missing fields arrive as null or
        /// empty text, and the backend decides how to treat them.
        /// </summary>
        public JsonResult GenerateAbsenceQuota(FormCollection form)
        {
            string generateType = form["GenerateType"];
            string startDate = form["StartDate"];
            string endDate = form["EndDate"];
            string periodFrom = form["PeriodFrom"];
            string periodTo = form["PeriodTo"];
            string startDeductionMonth = form["StartDeductionMonth"];
            string endDeductionMonth = form["EndDeductionMonth"];
            string absenceQuotaType = form["AbsenceQuotaType"];
            string quota = form["Quota"];
            string yosFrom = form["YOSFrom"];
            string yosTo = form["YOSTo"];
            string employeeType = form["EmployeeType"];
            string employeeSubType = form["EmployeeSubType"];
            string gradeFrom = form["GradeFrom"];
            string gradeTo = form["GradeTo"];
            string employeeIDFrom = form["EmployeeIDFrom"];
            string employeeIDTo = form["EmployeeIDTo"];

            SolreraResult result = new SolreraResult();
            // The argument order differs from the order the fields are read: `yosFrom` and `yosTo`
            // come before the deduction months. Any change to the backend signature must keep
            // these positions aligned.
            result = DataBase.Instance.GenerateAbsenceQuota(generateType, startDate, endDate, periodFrom, periodTo, yosFrom, yosTo, startDeductionMonth, endDeductionMonth, absenceQuotaType, quota, employeeType, employeeSubType, gradeFrom, gradeTo, employeeIDFrom, employeeIDTo, SessionConfig.Token);

            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /* satu file */
        public virtual ActionResult UploadFile(FormCollection form)
        {

            // Validates one posted file (field `File`) by extension and size, then inserts or
            // updates its row in `SFILECATALOG`. It answers with a hand-built JSON string holding
            // the stored file name, message, content type and id. When no file is posted it still
            // answers with `success` "true" and empty values.
            ActionSave action = ActionSave.Save;

            IEnumerable<Dictionary<string, object>> data = new List<Dictionary<string, object>>();


            string headId = "";
            // `data` stays an empty detail list, because `SaveTable` is always called with detail
            // processing off for catalog rows.
            string tableName = "SFILECATALOG";
            string _msg = string.Empty;
            string _contentType = string.Empty;
            byte[] _fileData = null;
            string _fileName = string.Empty;
            string _FileID = form["FileID_"];
            string _emp = form["emp"];
            var _success = "true";

            // `FileMax` names an `appSettings` key to read the limit from, not the limit itself.
            // Without it the `supportedSizeFile` key is used.
            var _sizeFile = "supportedSizeFile";

            if ((null != form["FileMax"]) && "" != form["FileMax"])
            {
                _sizeFile = form["FileMax"];
            }

            HttpPostedFileBase file = Request.Files["File"];
            if (null != file)
            {
                _fileName = file.FileName;
                _contentType = file.ContentType;
                // Sizes the buffer to `ContentLength` and fills it from the input stream in a
                // single read.
                _fileData = new byte[file.ContentLength];
                var intfilelen = file.InputStream.Read(_fileData, 0, _fileData.Length);

                List<Dictionary<string, object>> jsonData = new List<Dictionary<string, object>>();
                var dataObj = new Dictionary<string, object>();

                // The extension is compared without its leading dot, so `report.PDF` yields `PDF`.
                var _ext = Path.GetExtension(_fileName).TrimStart('.');

                var _supportedTypes = ConfigurationManager.AppSettings["supportedTypesFile"];
                var _extensions = _supportedTypes.Split(',');

                var checkExt = false;

                // `Int32.Parse` throws if the chosen key is missing or not an integer, and that
                // exception escapes the action.
                var _maxSizeFile = Int32.Parse(ConfigurationManager.AppSettings[_sizeFile]);

                // Matching is exact and case-sensitive against the comma-separated
                // `supportedTypesFile` list, so `PDF` matches only if the list holds `PDF`.
                if (_extensions.Contains(_ext))
                {
                    checkExt = true;
                }
                else
                {
                    // A first list entry of `*` accepts any extension.
                    if ("*" == _extensions[0])
                    {
                        checkExt = true;
                    }
                    else
                    {
                        _msg = "File extension not suported, please upload file extension " + _supportedTypes;
                        _success = "false";
                    }
                };


                var checkSize = false;

                // The limit is in decimal megabytes. With a setting of 5, the cap is 5,000,000
                // bytes, so a 5,200,000-byte file fails with "File must less than equal 5 MB".
                if (((_maxSizeFile * 1000000) < file.ContentLength))
                {
                    _msg = "File must less than equal " + _maxSizeFile + " MB";
                    _success = "false";
                }
                else
                {
                    checkSize = true;
                };

                // Both checks must pass. When both fail, the size message is set last and replaces
                // the extension message.
                if ((checkExt && checkSize))
                {
                    dataObj.Add("FileData", _fileData);
                    dataObj.Add("ContentType", _contentType);
                    // get last idfile
                    if (!String.IsNullOrEmpty(_FileID) && _FileID != "0")
                    {
                        // A non-empty id other than "0" updates the existing row. The stored name
                        // is the id prefixed to the upload name, for example id 42 and `cv.pdf`
                        // give `42cv.pdf`.
                        action = ActionSave.Update;
                        dataObj.Add("Id", _FileID);
                        dataObj.Add("FileName", _FileID + _fileName);
                        headId = _FileID;

                        _fileName = headId + _fileName;
                    }
                    else
                    {

                        // For a new file, the highest existing id comes from the web service
                        // method `GetMaxIdFile` and is incremented to form the new one.
                        var API = "Element.asmx";
                        var METHOD_NAME = "GetMaxIdFile";
                        var _param = "tbl=SFILECATALOG&OutputType=JSON";

                        // The service result is wrapped in a `JsonResult`, then serialized and
                        // deserialized as `SolreraResult` to get at its `data`, which is itself
                        // JSON text parsed into rows.
                        var getid = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + API, METHOD_NAME, _param));

                        var headData = JsonConvert.SerializeObject(getid.Data);
                        var hasilID = JsonConvert.DeserializeObject<SolreraResult>(headData).data;

                        var parsingData = ServiceDictionary.Instance.DeserializeDictionary(hasilID);

                        // If the service returns no rows, `dtheadID` is null and the indexer below
                        // throws `NullReferenceException`.
                        var dtheadID = parsingData.FirstOrDefault();

                        headId = dtheadID["ID"].ToString();
                        int head = 0;

                        // A non-numeric id leaves `head` at 0, so the new id becomes 1. A max id
                        // of "41" becomes 42.
                        int.TryParse(headId, out head);
                        head++;

                        headId = head.ToString();
                        // With `emp` set, the employee value comes before the id, for example
                        // `E01` with id 42 and `cv.pdf` gives `E0142cv.pdf`. Otherwise it is
                        // `42cv.pdf`.
                        if (!String.IsNullOrEmpty(_emp))
                        {
                            _fileName = _emp + headId + file.FileName;
                        }
                        else
                        {
                            _fileName = headId + file.FileName;
                        }

                        dataObj.Add("FileName", _fileName);

                    };
                    jsonData.Add(dataObj);
                    // Only this branch writes to the database; the response that follows is built
                    // from `_success` and the other locals.
                    SolreraResult result = DataBase.Instance.SaveTable(tableName, false, jsonData, data, action, SessionConfig.Token);
                }
            }

            // Each value is escaped with `JavaScriptStringEncode` so quotes or backslashes in file
            // names keep the JSON valid. `success` is sent as the string "true" or "false", not a
            // boolean.
            return Content(string.Format("{{ \"success\" : \"{4}\", \"FileName\" : \"{0}\", \"msg\" : \"{1}\", \"content_type\" : \"{2}\", \"ID\" : \"{3}\" }}", HttpUtility.JavaScriptStringEncode(_fileName), HttpUtility.JavaScriptStringEncode(_msg), HttpUtility.JavaScriptStringEncode(_contentType), HttpUtility.JavaScriptStringEncode(headId), _success));
        }

        //without saving, get file data from server
        /* untuk download file */
        public ActionResult GetFileData(String FileName, bool download)
        {
            // Looks up a stored file by the given value and streams its bytes. When nothing
            // matches, it sends an empty body typed `application/octet-stream` under the requested
            // name.
            SolreraResult result = new SolreraResult();
            IEnumerable<Dictionary<string, object>> data = new List<Dictionary<string, object>>();
            string _contentType = "application/octet-stream";
            byte[] _binaryContent = new byte[0];

            IEnumerable<Dictionary<string, object>> getFileLoaded = DataBase.Instance.GetDataFile(FileName);

            // Only the first matching row is used; any later rows are ignored.
            var dtfile = getFileLoaded.FirstOrDefault();
            if (null != dtfile)
            {
                _binaryContent = (byte[])dtfile["FileData"];
                // Spaces become underscores because the name goes unquoted into the
                // `content-disposition` header, where a space would cut the name short.
                FileName = dtfile["FileName"].ToString().Replace(" ", "_");
                _contentType = dtfile["ContentType"].ToString();
            }

            HttpContextBase httpContext = ControllerContext.HttpContext;

            // Clears anything already buffered so only the file bytes and the headers set below
            // are sent.
            httpContext.Response.Clear();

            // With `download` false no attachment header is added, so the browser may show the
            // content inline.
            if (download) httpContext.Response.AddHeader("content-disposition", "attachment;filename=" + FileName);

            httpContext.Response.Charset = "";
            httpContext.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            return File(_binaryContent, _contentType);
        }

        /* untuk download file */
        public ActionResult DownloadFile(string id)
        {
            // Passes `id` as the lookup value for `GetFileData`, always as an attachment.
            return GetFileData(id, true);
        }

        public string GetClientID()
        {
            // Returns the client id held by the `WebDataConfig` singleton as plain text.
            return WebDataConfig.Instance.ClientID;
        }

        public string GetLangID()
        {
            // Same language rule as elsewhere: English only when the session language is an exact
            // empty string.
            string sLangId = string.Empty;
            if ("" == SessionConfig.LangId)
            {
                sLangId = "EN";
            }
            else
            {
                sLangId = SessionConfig.LangId;
            }

            return sLangId;
        }

        public string GetUser()
        {
            // Returns the session user name as plain text.
            return SessionConfig.UserName;
        }

        /* Hapus User  */
        public JsonResult DeleteUser(string UserName)
        {
            // Removes a user's rows from five tables matched on `UserName`. It answers with a
            // freshly created `SolreraResult` rather than anything the deletes report.
            SolreraResult data = new SolreraResult();

            IDatabase db = DatabaseFactory.Create();

            List<WhereClause> _where = new System.Collections.Generic.List<WhereClause>();

            // One equality clause is reused for every table, so each table must have a `UserName`
            // column.
            _where.Add(new WhereClause { FieldName = "UserName", Operator = WhereClauseOperator.Equal, TargetValue = UserName });

            // Deletes run one after another in this order. An exception in one stops the rest,
            // leaving earlier tables already cleared.
            db.DeleteData("suser", _where);
            db.DeleteData("susergeneraldata", _where);
            db.DeleteData("suserpersonalization", _where);
            db.DeleteData("suserprofile", _where);
            db.DeleteData("suserrole", _where);

            return Json(data, JsonRequestBehavior.DenyGet);
        }



        /// <summary>
        /// This method is to get all field of the table structure
        /// </summary>
        /// <param name="tableName">the table name</param>
        /// <returns>list of field in table structure with JSON format</returns>
        public JsonResult GetAllField(string tableName)
        {
            // Any exception, whether from the structure lookup, the text lookup or the join, is
            // caught and returned as an error result with the exception message.
            SolreraResult result = new SolreraResult();
            string error = string.Empty;
            try
            {
                IEnumerable<TableStructure> structureList = Development.Instance.GetTableStructure(tableName);
                // Loads field texts for the session language; the empty first argument is passed
                // to the backend unchanged.
                List<FieldRefTxt> FieldRefTxt = Development.Instance.GetFieldRefTxt("", SessionConfig.LangId);

                // Inner join on `DataRef` equal to the text's `FieldName`. A column with no
                // matching text row is dropped, and one with two matching rows appears twice.
                result.data = structureList
    .Join(
            FieldRefTxt,
            s => s.DataRef,
            t => t.FieldName,
            (s, t) => new TableStructure
            {
                FieldName = s.FieldName,
                FieldDataType = s.FieldDataType,
                DataRef = s.DataRef,
                Length = s.Length,
                Prec = s.Prec,
                Scale = s.Scale,
                TableRef = s.TableRef,
                SearchFunction = s.SearchFunction,
                SearchType = s.SearchType,
                FormatRef = s.FormatRef,
                DefaultValue = s.DefaultValue,
                AllowNull = s.AllowNull,
                IsPrimaryKey = s.IsPrimaryKey,
                IsIndexKey = s.IsIndexKey,
                IsDescendingIndexKey = s.IsDescendingIndexKey,
                IsIdentity = s.IsIdentity,
                IsRequired = s.IsRequired,
                ColumnNo = s.ColumnNo,
                GridView = s.GridView,
                ReadOnly = s.ReadOnly,
                LangId = t.LangId,
                ShortDescription = t.ShortDescription,
                HeaderTitle = t.HeaderTitle,
                ScreenCaption = t.ScreenCaption,
                DisplayValue = s.DisplayValue,
                ValueField = s.ValueField,
                SelectFunction = s.SelectFunction,
                IsHidden = s.IsHidden,
                Sequence = s.Sequence
            }).ToList();
                result.success = true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                result.success = false;
                result.message.type = MessageType.Error;
                result.message.text = ex.Message;
            }
            return this.Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// This method is to get all field of the table structure for filter lookup
        /// </summary>
        /// <param name="tableName">the table name</param>
        /// <returns>list of field in table structure with JSON format</returns>
        public JsonResult GetAllFieldFormFilterLookUp(string tableName)
        {
            // Same join as `GetAllField`, then keeps only the columns whose `LookupFilter` flag is
            // the string "1".
            SolreraResult result = new SolreraResult();
            string error = string.Empty;
            try
            {
                IEnumerable<TableStructure> structureList = Development.Instance.GetTableStructure(tableName);
                List<FieldRefTxt> FieldRefTxt = Development.Instance.GetFieldRefTxt("", SessionConfig.LangId);

                // The filter runs after the join, so a column must have both a text row and
                // `LookupFilter` "1" to appear. The projection does not copy `Sequence`.
                result.data = structureList
    .Join(
            FieldRefTxt,
            s => s.DataRef,
            t => t.FieldName,
            (s, t) => new { s, t }
    ).Where(a => a.s.LookupFilter == "1")
    .Select(a => new TableStructure
    {
        FieldName = a.s.FieldName,
        FieldDataType = a.s.FieldDataType,
        DataRef = a.s.DataRef,
        Length = a.s.Length,
        Prec = a.s.Prec,
        Scale = a.s.Scale,
        TableRef = a.s.TableRef,
        SearchFunction = a.s.SearchFunction,
        SearchType = a.s.SearchType,
        FormatRef = a.s.FormatRef,
        DefaultValue = a.s.DefaultValue,
        AllowNull = a.s.AllowNull,
        IsPrimaryKey = a.s.IsPrimaryKey,
        IsIndexKey = a.s.IsIndexKey,
        IsDescendingIndexKey = a.s.IsDescendingIndexKey,
        IsIdentity = a.s.IsIdentity,
        IsRequired = a.s.IsRequired,
        ColumnNo = a.s.ColumnNo,
        GridView = a.s.GridView,
        ReadOnly = a.s.ReadOnly,
        LangId = a.t.LangId,
        ShortDescription = a.t.ShortDescription,
        HeaderTitle = a.t.HeaderTitle,
        ScreenCaption = a.t.ScreenCaption,
        DisplayValue = a.s.DisplayValue,
        ValueField = a.s.ValueField,
        SelectFunction = a.s.SelectFunction,
        IsHidden = a.s.IsHidden
    })
    .ToList();
                result.success = true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                result.success = false;
                result.message.type = MessageType.Error;
                result.message.text = ex.Message;
            }
            return this.Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// This method is to get all field of the table structure for DropdownGrid Look Up
        /// </summary>
        /// <param name="tableName">the table name</param>
        /// <returns>list of field in table structure with JSON format</returns>
        public JsonResult GetAllFieldGridLookUp(string tableName)
        {
            // Same as the filter lookup, but the flag checked is `LookupGrid` equal to "1".
            SolreraResult result = new SolreraResult();
            string error = string.Empty;
            try
            {
                IEnumerable<TableStructure> structureList = Development.Instance.GetTableStructure(tableName);
                List<FieldRefTxt> FieldRefTxt = Development.Instance.GetFieldRefTxt("", SessionConfig.LangId);

                result.data = structureList
    .Join(
            FieldRefTxt,
            s => s.DataRef,
            t => t.FieldName,
            (s, t) => new { s, t }
    ).Where(a => a.s.LookupGrid == "1")
    .Select(a => new TableStructure
    {
        FieldName = a.s.FieldName,
        FieldDataType = a.s.FieldDataType,
        DataRef = a.s.DataRef,
        Length = a.s.Length,
        Prec = a.s.Prec,
        Scale = a.s.Scale,
        TableRef = a.s.TableRef,
        SearchFunction = a.s.SearchFunction,
        SearchType = a.s.SearchType,
        FormatRef = a.s.FormatRef,
        DefaultValue = a.s.DefaultValue,
        AllowNull = a.s.AllowNull,
        IsPrimaryKey = a.s.IsPrimaryKey,
        IsIndexKey = a.s.IsIndexKey,
        IsDescendingIndexKey = a.s.IsDescendingIndexKey,
        IsIdentity = a.s.IsIdentity,
        IsRequired = a.s.IsRequired,
        ColumnNo = a.s.ColumnNo,
        GridView = a.s.GridView,
        ReadOnly = a.s.ReadOnly,
        LangId = a.t.LangId,
        ShortDescription = a.t.ShortDescription,
        HeaderTitle = a.t.HeaderTitle,
        ScreenCaption = a.t.ScreenCaption,
        DisplayValue = a.s.DisplayValue,
        ValueField = a.s.ValueField,
        SelectFunction = a.s.SelectFunction,
        IsHidden = a.s.IsHidden
    })
    .ToList();
                result.success = true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                result.success = false;
                result.message.type = MessageType.Error;
                result.message.text = ex.Message;
            }
            return this.Json(result, JsonRequestBehavior.AllowGet);
        }



        /// <summary>
        /// Same inputs and action rule as `SaveTable`, but routed to the backend's `SaveDbContent`.
        /// </summary>
        public JsonResult SaveDbContent(FormCollection form)
        {
            ActionSave action = ActionSave.Save;
            SolreraResult result = new SolreraResult();
            string tableName = form["tableName"];
            string header = form["data"];
            string headerDetail = form["dataDetail"];
            string sAction = form["action"];
            bool isAddDetail = false;

            IEnumerable<Dictionary<string, object>> data = new List<Dictionary<string, object>>();
            if (!String.IsNullOrEmpty(header))
            {
                data = ServiceDictionary.Instance.DeserializeDictionary(header);
            }
            IEnumerable<Dictionary<string, object>> dataDetail = new List<Dictionary<string, object>>();
            if (!String.IsNullOrEmpty(headerDetail))
            {
                dataDetail = ServiceDictionary.Instance.DeserializeDictionary(headerDetail);
                isAddDetail = true;
            }

            if (!String.IsNullOrWhiteSpace(sAction))
            {
                action = (ActionSave)Convert.ToInt32(sAction);
                result = DataBase.Instance.SaveDbContent(tableName, isAddDetail, data, dataDetail, action, SessionConfig.Token);
            }
            else
            {
                result.success = false;
                result.message.type = MessageType.Error;
                result.message.text = "Action not assign";
            }

            return Json(result, JsonRequestBehavior.DenyGet);
        }


        /// <summary>
        /// Upload data Master Data
        /// </summary>
        /// <param name="form"></param>
        /// <returns></returns>
        [HttpPost]
        public JsonResult UploadMasterData(FormCollection form)
        {
            // `ForceSaveData` "1" turns on force, and `UploadExecute` "0" means a simulated run;
            // any other value means a real run.
            bool force = (form["ForceSaveData"] == "1") ? true : false;
            string TableName = form["Table"];
            string excute = form["UploadExecute"];
            bool simulate = (excute == "0") ? true : false;

            // The extension is lower-cased and stripped of its dot before the check, so `.XLSX`
            // passes.
            string[] AllowedFileExtensions = new string[] { "xls", "xlsx" };
            HttpPostedFileBase file = Request.Files["File"];
            string token = SessionConfig.Token;

            SolreraMessage message = new SolreraMessage();
            SolreraResult result = new SolreraResult();
            UploadResult upResult = new UploadResult();

            JsonResult json = new JsonResult();

            // With no file or a rejected extension, the new `JsonResult` is returned with no data
            // set.
            if (null != file)
            {
                string ext = System.IO.Path.GetExtension(file.FileName);
                if (AllowedFileExtensions.Contains(ext.ToLower().TrimStart(new char[] { '.' })))
                {
                    //generate the filename
                    string guid = System.Guid.NewGuid().ToString();
                    // The temporary file gets a GUID name under `UploadFolder`, or under the
                    // site's `/Uploads` folder when `UsingWebFolderFile` is "1".
                    string filePath = ConfigurationSettings.AppSettings["UploadFolder"] + guid;

                    if (ConfigurationSettings.AppSettings["UsingWebFolderFile"] == "1")
                    {
                        string ServerPath = HttpContext.Server.MapPath("/Uploads");
                        filePath = Path.Combine(ServerPath, guid);
                    }

                    try
                    {
                        string tmpFilePath = filePath;
                        // `.xls` is appended whenever the path lacks it, so even an `.xlsx` upload
                        // is saved with an `.xls` name. Both variables then point at the same
                        // file.
                        if (!(filePath.Contains(".xls")))
                        {
                            tmpFilePath = filePath + ".xls";
                            filePath = tmpFilePath;
                        }
                        file.SaveAs(tmpFilePath);

                        if (System.IO.File.Exists(tmpFilePath))
                        {
                            var API = "Element.asmx";
                            var METHOD_NAME = "UploadMasterData";
                            // The service reads the file from `filePath`, so the web service must
                            // be able to reach this location. `force` and `simulate` are sent as
                            // the text "True" or "False".
                            var _param = "tableName=" + HttpUtility.UrlEncode(TableName) + "&tmpFilePath=" + filePath + "&Token=" + token + "&forceAction=" + force + "&simulate=" + simulate + "&OutputType=JSON";

                            json = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + API, METHOD_NAME, _param));

                            // The temporary file is removed after the service call returns.
                            FileInfo fi = new FileInfo(tmpFilePath);
                            fi.Delete();

                        }
                    }
                    catch (Exception ex)
                    {
                        // On any failure the temporary file is removed if it exists, and the error
                        // is answered with message "000005" in the session language, filled in
                        // with the exception text.
                        if (System.IO.File.Exists(filePath)) System.IO.File.Delete(filePath);
                        json = Json(new SolreraResult { success = false, message = GetMessage.GetMessageWithParam("000005", SessionConfig.LangId, ex.Message) });
                    }
                }
            }

            return json;
        }

        [HttpPost]
        public ActionResult ExportMasterData(FormCollection form)
        {
            // Fetches rows from the `ExportMasterData` web service, writes them to
            // `<UploadFolder><table>.xls`, and returns the raw data with the success flag. The
            // client then downloads the file through `DownloadFileExcel` using the table name.
            string module = form["Module"];
            string table = form["Table"];
            string ChangeBy = form["ChangeBy"];
            string CreateBy = form["CreateBy"];
            string changeEnd = form["changeEnd"];
            string changeSt = form["changeSt"];
            string createEnd = form["createEnd"];
            string createSt = form["createSt"];
            string empEnd = form["empEnd"];
            string empStart = form["empStart"];
            string periodEnd = form["periodEnd"];
            string periodSt = form["periodSt"];
            bool isContent = (form["isContent"] == "1") ? true : false;
            string FileName = table;
            ViewData["filename"] = FileName;
            SolreraResult result = new SolreraResult();
            result.success = true;
            SolreraMessage message = new SolreraMessage();
            JsonResult json = new JsonResult();

            DataTable DT = new DataTable();
            // For module `OM` no service call is made, and `result` keeps its default data.
            if (module != "OM")
            {
                var API = "Element.asmx";
                var METHOD_NAME = "ExportMasterData";
                var _param = "tableName=" + HttpUtility.UrlEncode(table) + "&periodSt=" + HttpUtility.UrlEncode(periodSt) + "&periodEnd=" + HttpUtility.UrlEncode(periodEnd) + "&empStart=" + HttpUtility.UrlEncode(empStart) + "&empEnd=" + HttpUtility.UrlEncode(empEnd) + "&createBy=" + HttpUtility.UrlEncode(CreateBy) + "&createSt=" + HttpUtility.UrlEncode(createSt) + "&createEnd=" + HttpUtility.UrlEncode(createEnd) + "&changeBy=" + HttpUtility.UrlEncode(ChangeBy) + "&changeSt=" + HttpUtility.UrlEncode(changeSt) + "&changeEnd=" + HttpUtility.UrlEncode(changeEnd) + "&content=" + isContent + "&OutputType=JSON&Token=" + SessionConfig.Token;

                result = SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + API, METHOD_NAME, _param);
            }

            // The service data is JSON text that `JSONHelper` turns into a `DataTable`, whose
            // columns become the sheet's columns.
            string data = result.data.ToString();
            DT = JSONHelper.JsonToDataTable(data);

            ViewData["data"] = DT;


            //excel here
            string guid = System.Guid.NewGuid().ToString();
            // Copies `default.xls` from `/Uploads` to a GUID-named file and deletes that copy
            // after the export. If the template is missing, `CopyTo` throws and the action fails.
            string ServerPath = HttpContext.Server.MapPath("/Uploads");
            string filePath = Path.Combine(ServerPath, "default.xls");
            string filePath2 = Path.Combine(ServerPath, guid);
            FileInfo myFile = new FileInfo(filePath);
            myFile.CopyTo(filePath2);

            ExcelExport exp = new ExcelExport();
            // `Path.GetFileName` strips any directory parts from the table name, so the file is
            // always written directly inside `UploadFolder`. This matches the path
            // `DownloadFileExcel` serves.
            exp.ExportDataTable(DT, ConfigurationSettings.AppSettings["UploadFolder"] + Path.GetFileName(FileName) + ".xls");
            System.IO.File.Delete(filePath2);

            // The response carries `result.data` as returned by the service, not the path of the
            // written file.
            var json1 = new { data = result.data, success = result.success };
            return Json(json1, JsonRequestBehavior.DenyGet);
        }

        public FilePathResult DownloadFileExcel(string filename)
        {
            // Serves `<UploadFolder><name>.xls`. `GetFileName` keeps the read inside
            // `UploadFolder`, and the browser receives the plain name plus `.xls`.
            return File(ConfigurationSettings.AppSettings["UploadFolder"] + Path.GetFileName(filename) + ".xls", "application/xls", filename + ".xls");
        }

        public JsonResult DecryptData(string dt)
        {
            SolreraResult result = new SolreraResult();

            // Passes the `dt` text to the backend's `DecryptData` and returns its result object
            // unchanged.
            result = DataBase.Instance.DecryptData(dt);
            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// This method is to save data data in table structure
        /// </summary>
        /// <param name="form">the form collection value</param>
        /// <returns>message insert or update successful or not in JSON format</returns>
        public JsonResult SaveEditTable(FormCollection form)
        {
            // Splits the grid changes into new rows (`dataAdd`) and edited rows (`dataEdit`) and
            // saves each group with its own action, sharing the same detail rows.
            SolreraResult result = new SolreraResult();
            string tableName = form["tableName"];
            string dataAdd = form["dataAdd"];
            string dataEdit = form["dataEdit"];
            string dataDetail = form["dataDetail"];
            string sAction = form["action"];
            bool isAddDetail = false;

            IEnumerable<Dictionary<string, object>> _dataAdd = new List<Dictionary<string, object>>();
            if (!String.IsNullOrEmpty(dataAdd))
            {
                _dataAdd = ServiceDictionary.Instance.DeserializeDictionary(dataAdd);
            }
            IEnumerable<Dictionary<string, object>> _dataEdit = new List<Dictionary<string, object>>();
            if (!String.IsNullOrEmpty(dataEdit))
            {
                _dataEdit = ServiceDictionary.Instance.DeserializeDictionary(dataEdit);
            }
            IEnumerable<Dictionary<string, object>> _dataDetail = new List<Dictionary<string, object>>();
            if (!String.IsNullOrEmpty(dataDetail))
            {
                _dataDetail = ServiceDictionary.Instance.DeserializeDictionary(dataDetail);
                isAddDetail = true;
            }

            // New rows always use `ActionSave.Save` and edited rows `ActionSave.Update`; the
            // posted `action` field plays no part here.
            ActionSave createAction = ActionSave.Save;
            ActionSave editAction = ActionSave.Update;
                        
            // Inserts run before updates. With both groups present, the reply is the update
            // result, so a failed insert can be hidden by a successful update.
            if (_dataAdd.Count() > 0)
            {
                result = DataBase.Instance.SaveTable(tableName, isAddDetail, _dataAdd, _dataDetail, createAction, SessionConfig.Token);
            }


            // When neither group has rows, no save runs and the freshly created `SolreraResult` is
            // returned.
            if (_dataEdit.Count() > 0)
            {
                result = DataBase.Instance.SaveTable(tableName, isAddDetail, _dataEdit, _dataDetail, editAction, SessionConfig.Token);
            }

            return Json(result, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Get Datetime now
        /// </summary>
        /// <returns></returns>
        public JsonResult GetNowDate()
        {
            // Gets the current date and time from the web service method `GetNowDate`.
            SolreraResult result = new SolreraResult();
            try
            {
                var API = "Element.asmx";
                var METHOD_NAME = "GetNowDate";
                var _param = "param=&OutputType=JSON";

                // The same wrap, serialize and deserialize round trip as in `UploadFile` lifts
                // `data` out of the service result.
                JsonResult tempresult = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + API, METHOD_NAME, _param));
                string resultData = JsonConvert.SerializeObject(tempresult.Data);
                result.data = JsonConvert.DeserializeObject<SolreraResult>(resultData).data;
                result.success = true;
            }
            catch (Exception e)
            {
                // On failure only the message is set, so `success` keeps whatever value a new
                // `SolreraResult` starts with.
                result.message.text = e.Message;
                result.message.type = MessageType.Error;
            }
            return Json(result, JsonRequestBehavior.DenyGet);
        }


        [HttpPost]
        public ActionResult UploadPhoto(FormCollection form)
        {
            // Accepts one zip of pictures, unpacks it into a per-session, per-second folder under
            // `/Photos`, and asks the `UploadMassPicture` service to process that folder.
            SolreraMessage message = new SolreraMessage();
            SolreraResult result = new SolreraResult();
            string FolderPath = "";
            JsonResult json = new JsonResult();

            string excute = form["UploadExecute"];
            bool simulate = (excute == "0") ? true : false;
            bool force = (form["ForceSaveData"] == "1") ? true : false;
            string isUploadEmpPicture = form["isUploadEmpPicture"];
            string token = SessionConfig.Token;
            // Only `.zip` passes, compared case-insensitively after the dot is removed.
            string[] AllowedFileExtensions = new string[] { "zip" };
            HttpPostedFileBase file = Request.Files["File"];
            result.success = true;
            result.message = message;
            if (file != null)
            {
                string ext = System.IO.Path.GetExtension(file.FileName);
                if (AllowedFileExtensions.Contains(ext.ToLower().TrimStart(new char[] { '.' })))
                {
                    //generate the filename
                    string guid = System.Guid.NewGuid().ToString();
                    // The extraction folder is `Photos\<token>\<yyyyMMddHHmmss>\`, for example
                    // `Photos\abc\20240101120000\` for token `abc`, so uploads in different
                    // seconds do not share a folder.
                    string folderPath = HttpContext.Server.MapPath("/Photos");
                    folderPath = folderPath + "\\";
                    FolderPath = folderPath + SessionConfig.Token + "\\" + DateTime.Now.ToString("yyyyMMddHHmmss") + "\\";
                    // '+' characters are removed from the whole path, including any that come from
                    // the token.
                    FolderPath = FolderPath.Replace("+", "");

                    // Creates the nested folders in one call; within the same second an existing
                    // folder is reused.
                    if (!System.IO.Directory.Exists(FolderPath))
                    {
                        System.IO.Directory.CreateDirectory(FolderPath);
                    }
                    try
                    {
                        // The zip is first saved under its client name in the `Photos` root, then
                        // unpacked into the new folder and deleted. `ExtractToDirectory` throws if
                        // an entry would overwrite an existing file.
                        file.SaveAs(folderPath + Path.GetFileName(file.FileName));
                        ZipFile.ExtractToDirectory(folderPath + Path.GetFileName(file.FileName), FolderPath);
                        System.IO.File.Delete(folderPath + Path.GetFileName(file.FileName));


                        //INITIALIZE UPLOAD
                        var API = "Element.asmx";
                        var METHOD_NAME = "UploadMassPicture";
                        // `ExtractFolder` is sent unencoded, while `isUploadEmpPicture` is
                        // URL-encoded. `force` and `simulate` travel as "True" or "False".
                        var _param = "ExtractFolder=" + FolderPath + "&isUploadEmpPicture=" + HttpUtility.UrlEncode(isUploadEmpPicture) + "&Token=" + token + "&forceAction=" + force + "&simulate=" + simulate + "&OutputType=JSON";

                        json = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + API, METHOD_NAME, _param));


                    }
                    catch (Exception ex)
                    {
                        // On failure the saved zip is removed if it still exists, and message
                        // "000005" is returned with the exception text. Files already extracted
                        // stay in place.
                        if (System.IO.File.Exists(folderPath + Path.GetFileName(file.FileName))) System.IO.File.Delete(folderPath + Path.GetFileName(file.FileName));
                        json = Json(new SolreraResult { success = false, message = GetMessage.GetMessageWithParam("000005", SessionConfig.LangId, ex.Message) });
                    }
                }
                else
                {
                    // A rejected extension returns a literal text body rather than a `JsonResult`.
                    return Content("{success:false, error:\"Unsupported file type\"}");
                }
            }
            // When no file is posted, the new `JsonResult` is returned with no data set.
            return json;
        }


        public ActionResult ExportORMMDType(FormCollection form)
        {
            // Mirrors `ExportMasterData` but always calls the `ORM.asmx` method `ExportORMMDType`,
            // writing the result to the same `<UploadFolder><table>.xls` location.
            string module = form["Module"];
            string table = form["Table"];
            string ChangeBy = form["ChangeBy"];
            string CreateBy = form["CreateBy"];
            string changeEnd = form["changeEnd"];
            string changeSt = form["changeSt"];
            string createEnd = form["createEnd"];
            string createSt = form["createSt"];
            // The object range fields `objStart` and `objEnd` are sent under the parameter names
            // `empStart` and `empEnd`.
            string empEnd = form["objEnd"];
            string empStart = form["objStart"];
            string periodEnd = form["periodEnd"];
            string periodSt = form["periodSt"];
            bool isContent = (form["isContent"] == "1") ? true : false;
            string FileName = table;
            ViewData["filename"] = FileName;
            SolreraResult result = new SolreraResult();
            result.success = true;
            SolreraMessage message = new SolreraMessage();
            JsonResult json = new JsonResult();

            DataTable DT = new DataTable();

            var API = "ORM.asmx";
            var METHOD_NAME = "ExportORMMDType";
            var _param = "tableName=" + HttpUtility.UrlEncode(table) + "&periodSt=" + HttpUtility.UrlEncode(periodSt) + "&periodEnd=" + HttpUtility.UrlEncode(periodEnd) + "&empStart=" + HttpUtility.UrlEncode(empStart) + "&empEnd=" + HttpUtility.UrlEncode(empEnd) + "&createBy=" + HttpUtility.UrlEncode(CreateBy) + "&createSt=" + HttpUtility.UrlEncode(createSt) + "&createEnd=" + HttpUtility.UrlEncode(createEnd) + "&changeBy=" + HttpUtility.UrlEncode(ChangeBy) + "&changeSt=" + HttpUtility.UrlEncode(changeSt) + "&changeEnd=" + HttpUtility.UrlEncode(changeEnd) + "&content=" + isContent + "&OutputType=JSON&Token=" + SessionConfig.Token;

            result = SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + API, METHOD_NAME, _param);

            string data = result.data.ToString();
            DT = JSONHelper.JsonToDataTable(data);

            ViewData["data"] = DT;


            //excel here
            string guid = System.Guid.NewGuid().ToString();
            string ServerPath = HttpContext.Server.MapPath("/Uploads");
            string filePath = Path.Combine(ServerPath, "default.xls");
            string filePath2 = Path.Combine(ServerPath, guid);
            FileInfo myFile = new FileInfo(filePath);
            myFile.CopyTo(filePath2);

            ExcelExport exp = new ExcelExport();
            // Reads `UploadFolder` through `ConfigurationManager`; `ConfigurationSettings`, used
            // elsewhere, reads the same `appSettings` section.
            exp.ExportDataTable(DT, ConfigurationManager.AppSettings["UploadFolder"] + Path.GetFileName(FileName) + ".xls");
            System.IO.File.Delete(filePath2);

            var json1 = new { data = result.data, success = result.success };
            return Json(json1, JsonRequestBehavior.DenyGet);
        }



        public ActionResult GetCSVFile(String TableName, string DataGrid)
        {
            // Builds a semicolon-separated CSV whose header and column order come from stored
            // procedure `PDSBS0007` for the table, and whose rows come from the client-posted
            // `DataGrid` JSON.
            byte[] _binaryContent = new byte[0];

            try
            {
                System.IO.MemoryStream fs = new System.IO.MemoryStream();
                // The writer wraps an in-memory stream; the bytes are taken only after the writer
                // is closed.
                System.IO.TextWriter tw = new System.IO.StreamWriter(fs);

                // get Columns Name and Field Name
                SolreraResult result = new SolreraResult();
                // Values are placed inside single quotes, for example
                // `LangID='EN',TableName='abc'`.
                var strParam = string.Format("LangID='{0}',TableName='{1}'", SessionConfig.LangId, TableName);
                result = DataBase.Instance.GetStore("PDSBS0007", strParam, SessionConfig.Token);

                IEnumerable<Dictionary<string, object>> structureList = new List<Dictionary<string, object>>();
                Dictionary<Int32, string> dictField = new Dictionary<int, string>();

                structureList = ServiceDictionary.Instance.DeserializeDictionary(JSONHelper.objectToJson(result.data));

                StringBuilder lineCell = new StringBuilder();
                int fieldIndex = 0;
                // Each structure row adds its `ScreenCaption` followed by ';' to the header and
                // records its `FieldName` under a running index. That index order then fixes the
                // column order of every data line.
                foreach (Dictionary<string, object> strData in structureList)
                {
                    lineCell.AppendFormat("{0};", strData["ScreenCaption"].ToString());

                    dictField.Add(fieldIndex, strData["FieldName"].ToString());
                    fieldIndex = fieldIndex + 1;
                }

                // For table `pdspycsvsptdata` (any case), the header ends with one more caption,
                // "Kode Negara", beyond the recorded fields.
                if (TableName.ToLower() == "pdspycsvsptdata")
                {
                    lineCell.AppendFormat("Kode Negara{0}", Environment.NewLine);
                }
                else
                {
                    lineCell.AppendFormat("{0}", Environment.NewLine);
                }

                tw.Write(lineCell.ToString());

                IEnumerable<Dictionary<string, object>> DataList = new List<Dictionary<string, object>>();
                // The rows come straight from the request and are written out as received, with no
                // backend call.
                DataList = ServiceDictionary.Instance.DeserializeDictionary(DataGrid);

                lineCell.Clear();
                foreach (Dictionary<string, object> dtData in DataList)
                {

                    foreach (KeyValuePair<Int32, string> keyValue in dictField)
                    {

                        // A field named "Pembetulan" is always written as `0;`, whatever the row
                        // holds.
                        if (keyValue.Value == "Pembetulan")
                        {
                            lineCell.Append("0;");
                        }
                        else
                        {
                            // A row without the field gets an empty cell, so every line keeps one
                            // cell per recorded field. A field `Name` plus `Amount` with row
                            // `{Name:"A"}` gives `A;;`.
                            if (dtData.ContainsKey(keyValue.Value))
                            {
                                lineCell.AppendFormat("{0};", dtData[keyValue.Value].ToString());
                            }
                            else
                            {
                                lineCell.AppendFormat("{0};", "");
                            }
                        }
                    }

                    lineCell.AppendFormat("{0}", Environment.NewLine);

                }

                tw.Write(lineCell.ToString());


                // Closing flushes the writer into the memory stream. `MemoryStream.ToArray` still
                // works after the stream is closed.
                tw.Close();

                _binaryContent = fs.ToArray();
            }
            catch (Exception)
            {
                // Any exception, such as a null cell value or a structure row without
                // `ScreenCaption`, yields an empty download instead of an error page.
                _binaryContent = null;
            }

            if (null == _binaryContent) _binaryContent = new byte[0];

            if (!(_binaryContent.Length > 0)) _binaryContent = new byte[0];


            HttpContextBase httpContext = ControllerContext.HttpContext;
            httpContext.Response.Clear();
            // The file is always sent as an attachment named `<TableName>.csv`, even when the body
            // is empty.
            httpContext.Response.AddHeader("content-disposition", "attachment;filename=" + TableName + ".csv");

            httpContext.Response.Charset = "";
            httpContext.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            return File(_binaryContent, "application/octet-stream");
        }



        // File downloader with param
        public ActionResult GetCSVFileAuth(String TableName, string Param, string MenuID)
        {
            // Same CSV layout as `GetCSVFile`, but the rows are fetched through `GetStoreAuth`
            // with the table, `Param`, `MenuID` and session token instead of being posted by the
            // client.
            byte[] _binaryContent = new byte[0];

            try
            {
                System.IO.MemoryStream fs = new System.IO.MemoryStream();
                System.IO.TextWriter tw = new System.IO.StreamWriter(fs);

                // get Columns Name and Field Name
                SolreraResult result = new SolreraResult();
                var strParam = string.Format("LangID='{0}',TableName='{1}'", SessionConfig.LangId, TableName);
                result = DataBase.Instance.GetStore("PDSBS0007", strParam, SessionConfig.Token);

                IEnumerable<Dictionary<string, object>> structureList = new List<Dictionary<string, object>>();
                IEnumerable<Dictionary<string, object>> DataList = new List<Dictionary<string, object>>();
                Dictionary<Int32, string> dictField = new Dictionary<int, string>();

                structureList = ServiceDictionary.Instance.DeserializeDictionary(JSONHelper.objectToJson(result.data));

                StringBuilder lineCell = new StringBuilder();
                int fieldIndex = 0;
                foreach (Dictionary<string, object> strData in structureList)
                {
                    lineCell.AppendFormat("{0};", strData["ScreenCaption"].ToString());

                    dictField.Add(fieldIndex, strData["FieldName"].ToString());
                    fieldIndex = fieldIndex + 1;
                }

                if (TableName.ToLower() == "pdspycsvsptdata")
                {
                    lineCell.AppendFormat("Kode Negara{0}", Environment.NewLine);
                }
                else
                {
                    lineCell.AppendFormat("{0}", Environment.NewLine);
                }

                tw.Write(lineCell.ToString());

                SolreraResult resultData = new SolreraResult();
                // The header has already been written to the stream by this point. If this fetch
                // throws, the catch still replaces the whole output with an empty array.
                resultData = DataBase.Instance.GetStoreAuth(TableName, Param, MenuID, SessionConfig.Token);

                DataList = ServiceDictionary.Instance.DeserializeDictionary(JSONHelper.objectToJson(resultData.data));
                lineCell.Clear();

                foreach (Dictionary<string, object> dtData in DataList)
                {
                    foreach (KeyValuePair<Int32, string> keyValue in dictField)
                    {

                        if (keyValue.Value == "Pembetulan")
                        {
                            lineCell.Append("0;");
                        }
                        else
                        {
                            if (dtData.ContainsKey(keyValue.Value))
                            {
                                lineCell.AppendFormat("{0};", dtData[keyValue.Value].ToString());
                            }
                            else
                            {
                                lineCell.AppendFormat("{0};", "");
                            }
                        }
                    }

                    lineCell.AppendFormat("{0}", Environment.NewLine);

                }

                tw.Write(lineCell.ToString());


                tw.Close();

                _binaryContent = fs.ToArray();
            }
            catch (Exception)
            {
                _binaryContent = null;
            }

            if (null == _binaryContent) _binaryContent = new byte[0];

            if (!(_binaryContent.Length > 0)) _binaryContent = new byte[0];


            HttpContextBase httpContext = ControllerContext.HttpContext;
            httpContext.Response.Clear();
            httpContext.Response.AddHeader("content-disposition", "attachment;filename=" + TableName + ".csv");

            httpContext.Response.Charset = "";
            httpContext.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            return File(_binaryContent, "application/octet-stream");
        }



        public FilePathResult DownloadFileExcelNew(string Path, string Tablename)
        {
            // The `Path` parameter hides the `System.IO.Path` class, so the full name is needed
            // here. Unlike `DownloadFileExcel`, no `.xls` is added to the stored name; only the
            // browser's file name gets it.
            return File(ConfigurationSettings.AppSettings["UploadFolder"] + System.IO.Path.GetFileName(Path), "application/xls", Tablename + ".xls");
        }


        [HttpPost]
        public JsonResult UploadInitPayCumm(FormCollection form)
        {
            // Same flow as `UploadMasterData`, including the flags, the extension check, the
            // temporary file and the cleanup. Only the web service method differs.
            bool force = (form["ForceSaveData"] == "1") ? true : false;
            string TableName = form["Table"];
            string excute = form["UploadExecute"];
            bool simulate = (excute == "0") ? true : false;

            string[] AllowedFileExtensions = new string[] { "xls", "xlsx" };
            HttpPostedFileBase file = Request.Files["File"];
            string token = SessionConfig.Token;

            SolreraMessage message = new SolreraMessage();
            SolreraResult result = new SolreraResult();
            UploadResult upResult = new UploadResult();

            JsonResult json = new JsonResult();

            if (null != file)
            {
                string ext = System.IO.Path.GetExtension(file.FileName);
                if (AllowedFileExtensions.Contains(ext.ToLower().TrimStart(new char[] { '.' })))
                {
                    //generate the filename
                    string guid = System.Guid.NewGuid().ToString();
                    string filePath = ConfigurationSettings.AppSettings["UploadFolder"] + guid;

                    if (ConfigurationSettings.AppSettings["UsingWebFolderFile"] == "1")
                    {
                        string ServerPath = HttpContext.Server.MapPath("/Uploads");
                        filePath = Path.Combine(ServerPath, guid);
                    }

                    try
                    {
                        string tmpFilePath = filePath;
                        if (!(filePath.Contains(".xls")))
                        {
                            tmpFilePath = filePath + ".xls";
                            filePath = tmpFilePath;
                        }
                        file.SaveAs(tmpFilePath);

                        if (System.IO.File.Exists(tmpFilePath))
                        {
                            var API = "Element.asmx";
                            var METHOD_NAME = "UploadInitPayCumm";
                            // Sends the temporary file path to `UploadInitPayCumm` with the
                            // URL-encoded table name, the session token and the force and simulate
                            // flags.
                            var _param = "tableName=" + HttpUtility.UrlEncode(TableName) + "&tmpFilePath=" + filePath + "&Token=" + token + "&forceAction=" + force + "&simulate=" + simulate + "&OutputType=JSON";

                            json = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + API, METHOD_NAME, _param));

                            FileInfo fi = new FileInfo(tmpFilePath);
                            fi.Delete();

                        }
                    }
                    catch (Exception ex)
                    {
                        if (System.IO.File.Exists(filePath)) System.IO.File.Delete(filePath);
                        json = Json(new SolreraResult { success = false, message = GetMessage.GetMessageWithParam("000005", SessionConfig.LangId, ex.Message) });
                    }
                }
            }

            return json;
        }  

    }
}
