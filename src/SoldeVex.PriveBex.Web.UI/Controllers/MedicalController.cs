using System;
using System.Web;
using System.Web.Mvc;
using SoldeVex.PriveBex.Web.UI.Models;
using System.Configuration;
using SoldeVex.PriveBex.Common;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class MedicalController : BaseAuthController
    {
        [HttpPost]
        public JsonResult GetPlafon(FormCollection form)
        {
            JsonResult jr = new JsonResult();
            try {
                string serviceName = "Medical.asmx";
                string methodName = "GetPlafon";
                string sb = "Param=" + form["param"].ToString() + "&OutputType=JSON";

                jr = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, sb));
            }
            catch (Exception ex) { ex.ToString(); }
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
                string sb = "Param=" + form["param"].ToString() +
                "&EmployeeID=" + form["EmployeeID"].ToString() +
                "&TreatmentType=" + form["TreatmentType"].ToString() +
                "&FamilyCategory=" + form["FamilyCategory"].ToString() +
                "&StartDate=" + form["StartDate"].ToString() +
                "&EndDate=" + form["EndDate"].ToString() +
                "&OutputType=JSON";
                jr = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, sb));
            }
            catch (Exception ex) { ex.ToString(); }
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
                string sb = "EmployeeID=" + form["EmployeeID"].ToString() +
                    "&StartDate=" + form["StartDate"].ToString() +
                    "&MedicalFamily=" + form["MedicalFamily"].ToString() +
                    "&TreatmentType=" + form["TreatmentType"].ToString() +
                    "&DataCostType=" + form["DataCostType"].ToString() +
                    "&LangID=" + form["LangID"].ToString() +
                    "&Action=" + form["Action"].ToString() +
                    "&OutputType=JSON";
                jr = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, sb));
            }
            catch (Exception ex) { ex.ToString(); }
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
                string sb = "ClaimStatus=" + form["ClaimStatus"].ToString() +
                "&data="+form["data"].ToString()+
                "&Token=" + SessionConfig.Token+
                "&OutputType=JSON";

                jr = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, sb));
            }
            catch (Exception ex) { ex.ToString(); }
            return jr;
        }
    }
}
