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
    public class TalentController : BaseAuthController
    {
        [HttpPost]
        public JsonResult TalentCalculation(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "Talent.asmx";
                var method = "TalentCalculation";
                var param = "EmpID=" + form["EmpID"].ToString() + "&Job=" + form["Job"].ToString() + "&Token=" + Token + "&MenuId=" + form["MenuId"].ToString() + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception)
            {
            }
            return result;
        }

        [HttpPost]
        public JsonResult SuccesionPlanning(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "Talent.asmx";
                var method = "SuccesionPlanning";
                var param = "Job=" + form["Job"].ToString() + "&CompanyID=" + form["CompanyID"].ToString()
                    + "&EmployeeArea=" + form["EmployeeArea"].ToString() + "&EmployeeOffice=" + form["EmployeeOffice"].ToString()
                    + "&EmployeeStatus=" + form["EmployeeStatus"].ToString() + "&EmployeeType=" + form["EmployeeType"].ToString() + "&EmployeeSubType=" + form["EmployeeSubType"].ToString()
                    + "&PayrollGroup=" + form["PayrollGroup"].ToString()
                    + "&PayGradeFrom=" + form["PayrollGradeStart"].ToString()
                    + "&PayGradeTo=" + form["PayrollGradeEnd"].ToString()
                    + "&Organization=" + form["Organization"].ToString()
                    + "&PayType=" + form["PayrollType"].ToString()
                    + "&PayArea=" + form["PayrollArea"].ToString()
                    + "&PayClass=" + form["PayrollClass"].ToString()
                    + "&JobEmployee=" + form["JobEmployee"].ToString()
                    + "&JobLevel=" + form["JobLevel"].ToString()
                    + "&JobFamily=" + form["JobFamily"].ToString()
                    + "&JobFunction=" + form["JobFunction"].ToString()
                    + "&Token=" + Token + "&MenuId=" + form["MenuId"].ToString() + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception)
            {
            }
            return result;
        }

        [HttpPost]
        public JsonResult CareerPlanning(FormCollection form)
        {
            var Token = SessionConfig.Token;

            var result = new JsonResult();
            try
            {
                var svc = "Talent.asmx";
                var method = "CareerPlanning";
                var param = "EmpID=" + form["EmpID"].ToString() + "&GradeFrom=" + form["GradeFrom"].ToString() + "&GradeTo=" + form["GradeTo"].ToString() + "&PayrollType=" + form["PayrollType"].ToString() + "&PayrollArea=" + form["PayrollArea"].ToString() + "&PayrollClass=" + form["PayrollClass"].ToString() + "&Job=" + form["Job"].ToString() + "&JobFamily=" + form["JobFamily"].ToString() + "&JobLevel=" + form["JobLevel"].ToString() + "&JobFunction=" + form["JobFunction"].ToString() + "&Token=" + Token + "&MenuId=" + form["MenuId"].ToString() + "&OutputType=JSON";
                result = base.Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + svc, method, param));
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
