/*
 * Prepares the home dashboard view and the post-login message, and passes an error identifier to
 * the error view. Index puts a fixed HTML shell into ViewBag. When a user name is in session, it
 * also fetches a welcome message from the UserControl web service's MessageAfterLogin method.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Mvc;
using SoldeVex.PriveBex.Web.BusinessComponent;
using SoldeVex.PriveBex.Core.Application;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.ExportImportExcel;
using SoldeVex.PriveBex.Web.Util;
using System.Configuration;
namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class HomeController : BaseAuthController
    {
        public ActionResult Index()
        {
            StringBuilder Dasboard = new StringBuilder();
            // The shell holds an empty widget container and a hidden row with an empty Dasboard
            // container; the markup is constant and this action fills neither.
            Dasboard.Append("\t    <div class=\"row \">\n");
            Dasboard.Append("         <div id=\"widget\" >\n");
            Dasboard.Append("         </div>\n");
            Dasboard.Append("     </div>\n");

            Dasboard.Append("<div class=\"row\" style=\"visibility: hidden\">\n");
            Dasboard.Append("\t    <div class=\"col-md-12\">\n");
            Dasboard.Append("         <div class=\"portlet light\">\n");
            Dasboard.Append("         <div id=\"Dasboard\">\n");
            Dasboard.Append("         </div>\n");
            Dasboard.Append("         </div>\n");
            Dasboard.Append("     </div>\n");
            Dasboard.Append(" </div>\n");

            ViewBag.Dasboard = Dasboard.ToString();

            string welcomeMsg = string.Empty;
            string UserName = SessionConfig.UserName;
            string LangID = SessionConfig.LangId;

            // With no user name in session the service is not called and the view receives an
            // empty message.
            if (!string.IsNullOrEmpty(UserName))
            {
                string parameter = "UserName=" + UserName + "&LangID=" + LangID;

                string serviceName = "UserControl.asmx";
                string methodName = "MessageAfterLogin";
                string strParam = parameter + "&OutputType=JSON";
                SolreraResult mr = SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, strParam);
                // If the service returns a result whose data is null, ToString throws and the
                // action fails.
                welcomeMsg = mr.data.ToString();
            }

            // disMsg is set to block whether or not a message was fetched.
            ViewBag.disMsg = "block";
            ViewBag.dataMsg = welcomeMsg;




            return View();
        }

        public ActionResult Error(string id)
        {
            // The id is passed through unchecked; a request without one leaves ErrorGuid null.
            ViewBag.ErrorGuid = id;

            return View();
        }
    }
}
