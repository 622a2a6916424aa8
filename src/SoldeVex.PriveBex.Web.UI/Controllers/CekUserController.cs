/*
 * Asks the CheckSessionUser action of Authentication.asmx about a user name and returns the answer
 * as JSON. The class derives from Controller directly, so no license or session check runs first.
 */
using SoldeVex.PriveBex.Core.Application.Message;
using System.Web;
using System.Configuration;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Web.BusinessComponent;
using SoldeVex.PriveBex.Web.Util;
using System.Web.Mvc;
using Newtonsoft.Json;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class CekUserController : Controller
    {
        [HttpPost]
        public ActionResult Cek(string userName)
        {

            string url_Service = "Authentication.asmx";
            string serviceAction = "CheckSessionUser";
            string getParameter = "UserName=" + userName
                                    + "&OutputType=JSON";
            JsonResult cek = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + url_Service, serviceAction, getParameter));
            // Converts the JsonResult payload to a SolreraResult by serializing it with Json.NET
            // and reading it back.
            string cj = JsonConvert.SerializeObject(cek.Data);
            SolreraResult data = JsonConvert.DeserializeObject<SolreraResult>(cj);

            var ser = new System.Web.Script.Serialization.JavaScriptSerializer();
            // Raises JavaScriptSerializer's default length limit, so that large results serialize
            // instead of throwing.
            ser.MaxJsonLength = int.MaxValue;
            var hasil = new ContentResult
            {
                Content = ser.Serialize(data),
                ContentType = "application/json"
            };
            return hasil;
        }
    }
}
