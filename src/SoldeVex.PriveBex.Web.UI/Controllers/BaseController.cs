/*
 * Serves as the base for controllers that need the session but no sign-in check. Initialize
 * redirects to /Info when the application is unlicensed, and SessionConfig then stays null.
 * Otherwise it wraps the current Session and Request in SessionConfig.
 */
using SoldeVex.PriveBex.Service.Core.Contract.Entity;
using System.Web;
using System.Web.Mvc;
using SoldeVex.PriveBex.Web.Util;
using SoldeVex.PriveBex.Web.BusinessComponent;
using SoldeVex.PriveBex.Common;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    // Login without Access Level
    public class BaseController : Controller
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
    }
}
