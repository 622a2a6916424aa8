using System;
using System.Configuration;
using System.Web.Mvc;

using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.Web;
using SoldeVex.PriveBex.Web.Util;
using Newtonsoft.Json;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class PerformanceController : BaseAuthController
    {
        [HttpPost]
        public JsonResult getFieldPMS(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "Performance.asmx";
                var method = "getAllField";
                var param = "_param=" + form["_param"].ToString() + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception)
            {
            }
            return result;
        }

        [HttpPost]
        public JsonResult testController(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "Performance.asmx";
                var method = "savePerformance";
                var param = "header=" + form["header"].ToString() + "&PA0048=" + form["PA0048"].ToString() + "&PA0049=" + form["PA0049"].ToString() + "&PA0049A=" + form["PA0049A"].ToString() + "&PA0051=" + form["PA0051"].ToString() + "&Token=" + Token + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception)
            {
            }
            return result;
        }

        [HttpPost]
        public JsonResult getListTableRef(FormCollection form)
        {
            var result = new JsonResult();
            try
            {
                var svc = "Performance.asmx";
                var method = "getListTableRef";
                var param = "_appraisal_type=" + form["AppType"].ToString() + "&_empid=" + form["EmpID"].ToString() + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception)
            {
            }
            return result;
        }

        [HttpPost]
        public JsonResult deleteData(FormCollection form)
        {
            var result = new JsonResult();
            try
            {
                var svc = "Performance.asmx";
                var method = "deletePerformanceData";
                var param = "EmpID=" + form["EmpID"].ToString() + "&Seq=" + form["Seq"].ToString() + "&AppType=" + form["AppType"].ToString() + "&StDate=" + form["StDate"].ToString() + "&EnDate=" + form["EnDate"].ToString() + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception)
            {
            }
            return result;
        }

        [HttpPost]
        public JsonResult getKPI(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "Performance.asmx";
                var method = "getKPI";
                var param = "empID=" + form["EmpID"].ToString() + "&HeaderSeq=" + form["Seq"].ToString() + "&appType=" + form["AppType"].ToString() + "&_Token=" + Token + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception)
            {
            }
            return result;
        }

        [HttpPost]
        public JsonResult getSubKPI(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "Performance.asmx";
                var method = "getSubKPI";
                var param = "empID=" + form["EmpID"].ToString() + "&HeaderSeq=" + form["Seq"].ToString() + "&appType=" + form["AppType"].ToString() + "&KPIID=" + form["KPIID"].ToString() + "&KPISeq=" + form["KPISeq"].ToString() + "&_Token=" + Token + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
