/*
 * Provides a generic JSON endpoint. It forwards a controller name, a method name and a parameter
 * string to the service at the WebServiceApiUrl setting through SOAHelper.ApiControllerService.
 * Initialize redirects to /Info when WebState.Licensed is false; otherwise it builds
 * SessionConfig. No sign-in check is made here.
 */
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Web.Util;
using System;
using System.Configuration;
using System.Web;
using System.Web.Mvc;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class ApiServiceController : Controller
    {
        public SessionConfig SessionConfig;

        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            base.Initialize(requestContext);
            // License
            if (!WebState.Licensed)
            {
                requestContext.HttpContext.Response.Redirect("/Info");
            }
            else
            {
                // session
                this.SessionConfig = new SessionConfig(requestContext.HttpContext.Session, requestContext.HttpContext.Request);

            }
        }

        public ActionResult Index()
        {
            return View();
        }

        // API
        public JsonResult Api(string apiController, string methodName, string parameter)
        {
            // The service URL is the configured base, then "/", then apiController. The returned
            // object is serialized as JSON.
            return Json(SOAHelper.ApiControllerService( ConfigurationManager.AppSettings["WebServiceApiUrl"] + "/" + apiController, methodName, parameter));
        }
    }
}
