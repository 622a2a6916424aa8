/*
 * Starts the web application: registers Web API configuration, global MVC filters and routes, then
 * asks the service tier's CheckLicense method about the configured client and keeps the outcome in
 * WebState.
 */
using System.Configuration;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Web.BusinessComponent;
using SoldeVex.PriveBex.Web.Util;

namespace SoldeVex.PriveBex.Web.UI
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteConfig.RegisterRoutes(RouteTable.Routes);

            // License
            string parameters = "ClientID=" + WebDataConfig.Instance.ClientID + "&OutputType=JSON";
            SolreraResult license = SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/Authentication.asmx", "CheckLicense", parameters);
            // InvokeWebService turns transport or parse failures into success false with the
            // exception text, so startup continues unlicensed instead of throwing.
            WebState.Licensed = license.success;
            WebState.LicenseInfo = license.message.text;
        }
    }
}
