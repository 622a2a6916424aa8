/*
 * Client for the service tier's DataBase.asmx. Each method forwards its arguments as named pairs
 * to SOAHelper.InvokeService, and most return the SolreraResult untouched, leaving success,
 * message and data to the caller. Row lists go on the wire as JSON arrays, booleans as True or
 * False, ActionSave as its number and ints as decimal text. GetDataTable, GetMessageData and
 * GetDataFile reshape the answer into typed rows, the message alone, and rows whose file content
 * is decoded. No call keeps state, so the shared Instance serves every request, and a failed post
 * does not throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.Web;
using SoldeVex.PriveBex.Data.Access;

namespace SoldeVex.PriveBex.Web.BusinessComponent
{
    /// <summary>
    /// Table designer, table data and module maintenance, done by the service tier's DataBase.asmx.
    /// </summary>
    public class DataBase
    {
        private const string Service = "DataBase.asmx";

        public static readonly DataBase Instance = new DataBase();

        /// <summary>
        /// dataHeader and dataStructure each become one JSON array parameter; a null list is sent
        /// as an empty value.
        /// </summary>
        public SolreraResult AlterTable(string tableName, string tableType, IEnumerable<Dictionary<string, object>> dataHeader, IEnumerable<Dictionary<string, object>> dataStructure, string token)
        {
            return SOAHelper.InvokeService(Service, "AlterTable", "tableName", tableName, "tableType", tableType, "dataHeader", dataHeader, "dataStructure", dataStructure, "Token", token);
        }

        /// <summary>
        /// Same parameters as AlterTable, sent to CreateTable.
        /// </summary>
        public SolreraResult CreateTable(string tableName, string tableType, IEnumerable<Dictionary<string, object>> dataHeader, IEnumerable<Dictionary<string, object>> dataStructure, string token)
        {
            return SOAHelper.InvokeService(Service, "CreateTable", "tableName", tableName, "tableType", tableType, "dataHeader", dataHeader, "dataStructure", dataStructure, "Token", token);
        }

        /// <summary>
        /// Rows come back as string-to-string dictionaries; no data, including a failed post, gives
        /// an empty list and its message is lost.
        /// </summary>
        public IEnumerable<Dictionary<string, string>> GetDataTable(string tableName, IEnumerable<Dictionary<string, object>> param)
        {
            return SOAHelper.DataAs<List<Dictionary<string, string>>>(SOAHelper.InvokeService(Service, "GetDataTable", "tableName", tableName, "param", param));
        }

        /// <summary>
        /// param is sent as given, not reserialised; for example, page 2, start 25 and limit 25 add
        /// page=2&amp;start=25&amp;limit=25.
        /// </summary>
        public SolreraResult GetDataTablePaging(string tableName, string param, int page, int start, int limit)
        {
            return SOAHelper.InvokeService(Service, "GetDataTablePaging", "tableName", tableName, "param", param, "page", page, "start", start, "limit", limit);
        }

        /// <summary>
        /// Only the message survives: success, data and count are dropped, and a failed post yields
        /// an Error message carrying the exception text.
        /// </summary>
        public SolreraMessage GetMessageData(string messageId, string langId, string param)
        {
            return SOAHelper.InvokeService(Service, "GetMessageData", "MessageId", messageId, "LangId", langId, "Params", param).message;
        }

        /// <summary>
        /// action goes as its number, so Update sends action=1; isAddDetail sends True or False.
        /// </summary>
        public SolreraResult SaveTable(string tableName, bool isAddDetail, IEnumerable<Dictionary<string, object>> data, IEnumerable<Dictionary<string, object>> dataDetail, ActionSave action, string token)
        {
            return SOAHelper.InvokeService(Service, "SaveTable", "tableName", tableName, "isAddDetail", isAddDetail, "data", data, "dataDetail", dataDetail, "action", (int)action, "Token", token);
        }

        /// <summary>
        /// Same parameter set as SaveTable, posted to SaveDbContent.
        /// </summary>
        public SolreraResult SaveDbContent(string tableName, bool isAddDetail, IEnumerable<Dictionary<string, object>> data, IEnumerable<Dictionary<string, object>> dataDetail, ActionSave action, string token)
        {
            return SOAHelper.InvokeService(Service, "SaveDbContent", "tableName", tableName, "isAddDetail", isAddDetail, "data", data, "dataDetail", dataDetail, "action", (int)action, "Token", token);
        }

        /// <summary>
        /// isSimulate and isForce are forwarded as True or False; their effect is decided by the
        /// service.
        /// </summary>
        public SolreraResult SaveMaintainORM(string tableName, IEnumerable<Dictionary<string, object>> data, bool isAddDetail, ActionSave action, string token, bool isSimulate, bool isForce)
        {
            return SOAHelper.InvokeService(Service, "SaveMaintainORM", "tableName", tableName, "data", data, "isAddDetail", isAddDetail, "action", (int)action, "Token", token, "isSimulate", isSimulate, "isForce", isForce);
        }

        /// <summary>
        /// Four row lists, each serialised to its own JSON parameter; the accomodation spelling is
        /// the parameter name the service receives.
        /// </summary>
        public SolreraResult SaveTravelMaintenance(IEnumerable<Dictionary<string, object>> header, IEnumerable<Dictionary<string, object>> route, IEnumerable<Dictionary<string, object>> accomodation, IEnumerable<Dictionary<string, object>> cost, bool isSimulate, bool isForce, string token)
        {
            return SOAHelper.InvokeService(Service, "SaveTravelMaintenance", "header", header, "route", route, "accomodation", accomodation, "cost", cost, "isSimulate", isSimulate, "isForce", isForce, "Token", token);
        }

        /// <summary>
        /// Only the header rows are sent for the delete.
        /// </summary>
        public SolreraResult DeleteTravelMaintenance(IEnumerable<Dictionary<string, object>> header, bool isSimulate, bool isForce, string token)
        {
            return SOAHelper.InvokeService(Service, "DeleteTravelMaintenance", "header", header, "isSimulate", isSimulate, "isForce", isForce, "Token", token);
        }

        /// <summary>
        /// Like SaveTravelMaintenance, but with payment, regular and balance lists, plus action as
        /// its number after Token.
        /// </summary>
        public SolreraResult SaveLoanMaintenance(IEnumerable<Dictionary<string, object>> header, IEnumerable<Dictionary<string, object>> payment, IEnumerable<Dictionary<string, object>> regular, IEnumerable<Dictionary<string, object>> balance, bool isSimulate, bool isForce, string token, ActionSave action)
        {
            return SOAHelper.InvokeService(Service, "SaveLoanMaintenance", "header", header, "payment", payment, "regular", regular, "balance", balance, "isSimulate", isSimulate, "isForce", isForce, "Token", token, "action", (int)action);
        }

        /// <summary>
        /// Header rows only, as in the other deletes.
        /// </summary>
        public SolreraResult DeleteLoan(IEnumerable<Dictionary<string, object>> header, bool isSimulate, bool isForce, string token)
        {
            return SOAHelper.InvokeService(Service, "DeleteLoan", "header", header, "isSimulate", isSimulate, "isForce", isForce, "Token", token);
        }

        /// <summary>
        /// Header and detail lists, with action as its number.
        /// </summary>
        public SolreraResult SaveClaim(IEnumerable<Dictionary<string, object>> header, IEnumerable<Dictionary<string, object>> detail, bool isSimulate, bool isForce, string token, ActionSave action)
        {
            return SOAHelper.InvokeService(Service, "SaveClaim", "header", header, "detail", detail, "isSimulate", isSimulate, "isForce", isForce, "Token", token, "action", (int)action);
        }

        public SolreraResult DeleteClaim(IEnumerable<Dictionary<string, object>> header, bool isSimulate, bool isForce, string token)
        {
            return SOAHelper.InvokeService(Service, "DeleteClaim", "header", header, "isSimulate", isSimulate, "isForce", isForce, "Token", token);
        }

        /// <summary>
        /// Same shape as SaveClaim, posted to SaveMedical.
        /// </summary>
        public SolreraResult SaveMedical(IEnumerable<Dictionary<string, object>> header, IEnumerable<Dictionary<string, object>> detail, bool isSimulate, bool isForce, string token, ActionSave action)
        {
            return SOAHelper.InvokeService(Service, "SaveMedical", "header", header, "detail", detail, "isSimulate", isSimulate, "isForce", isForce, "Token", token, "action", (int)action);
        }

        public SolreraResult DeleteMedical(IEnumerable<Dictionary<string, object>> header, bool isSimulate, bool isForce, string token)
        {
            return SOAHelper.InvokeService(Service, "DeleteMedical", "header", header, "isSimulate", isSimulate, "isForce", isForce, "Token", token);
        }

        /// <summary>
        /// All seven values are strings and go as given.
        /// </summary>
        public SolreraResult GenerateWSCalender(string workSchedule, string country, string addBy, string year, string startDate, string endDate, string token)
        {
            return SOAHelper.InvokeService(Service, "GenerateWSCalender", "WorkSchedule", workSchedule, "Country", country, "AddBy", addBy, "Year", year, "StartDate", startDate, "EndDate", endDate, "Token", token);
        }

        /// <summary>
        /// No token is sent with this call.
        /// </summary>
        public SolreraResult LoadWSCalender(string workSchedule, string country)
        {
            return SOAHelper.InvokeService(Service, "LoadWSCalender", "WorkSchedule", workSchedule, "Country", country);
        }

        /// <summary>
        /// Seventeen string filters plus the token go as given, and a null one is sent as an empty
        /// value.
        /// </summary>
        public SolreraResult GenerateAbsenceQuota(string generateType, string startDate, string endDate, string periodFrom, string periodTo, string yosFrom, string yosTo, string startDeductionMonth, string endDeductionMonth, string absenceQuotaType, string quota, string employeeType, string employeeSubType, string gradeFrom, string gradeTo, string employeeIDFrom, string employeeIDTo, string token)
        {
            return SOAHelper.InvokeService(Service, "GenerateAbsenceQuota", "GenerateType", generateType, "StartDate", startDate, "EndDate", endDate, "PeriodFrom", periodFrom, "PeriodTo", periodTo,
                "YOSFrom", yosFrom, "YOSTo", yosTo, "StartDeductionMonth", startDeductionMonth, "EndDeductionMonth", endDeductionMonth, "AbsenceQuotaType", absenceQuotaType, "Quota", quota,
                "EmployeeType", employeeType, "EmployeeSubType", employeeSubType, "GradeFrom", gradeFrom, "GradeTo", gradeTo, "EmployeeIDFrom", employeeIDFrom, "EmployeeIDTo", employeeIDTo, "Token", token);
        }

        /// <summary>
        /// The catalogued file of that name, its FileData as bytes.
        /// </summary>
        public IEnumerable<Dictionary<string, object>> GetDataFile(string fileName)
        {
            // data passes through ServiceDictionary, so one object or an array both give a row
            // list, and no data gives none.
            List<Dictionary<string, object>> files = ServiceDictionary.Instance.DeserializeDictionary(SOAHelper.InvokeService(Service, "GetDataFile", "FileName", fileName).data).ToList();
            foreach (Dictionary<string, object> file in files)
            {
                // FileData is replaced in place by its decoded bytes; a row without FileData
                // throws KeyNotFoundException, and text that is not base64 throws FormatException.
                file["FileData"] = Convert.FromBase64String(file["FileData"].ToString());
            }
            return files;
        }

        public SolreraResult DecryptData(string dt)
        {
            // dt goes as given and the answer stays in the result for the caller.
            return SOAHelper.InvokeService(Service, "DecryptData", "dt", dt);
        }

        public SolreraResult GetStore(string storeName, string param, string token)
        {
            // Returns the raw result; GetStoreAuth adds TableName and MenuID in place of
            // StoreName.
            return SOAHelper.InvokeService(Service, "GetStore", "StoreName", storeName, "Param", param, "Token", token);
        }

        public SolreraResult GetStoreAuth(string tableName, string param, string menuId, string token)
        {
            return SOAHelper.InvokeService(Service, "GetStoreAuth", "TableName", tableName, "Param", param, "MenuID", menuId, "Token", token);
        }
    }
}
