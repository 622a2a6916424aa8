/*
 * Serves as the base for controllers that need a signed-in user. Initialize redirects to /Info
 * when the application is unlicensed. Otherwise it builds SessionConfig and asks
 * Authentication.Instance to check the session token. When a user comes back, it refreshes the
 * forms cookie and the session data. In every licensed case, it then passes the outcome to
 * MyValidateRequestFrontEnd.
 */
using SoldeVex.PriveBex.Service.Core.Contract.Entity;
using SoldeVex.PriveBex.Web.BusinessComponent;
using SoldeVex.PriveBex.Web.Util;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class BaseAuthController : Controller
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
                bool flagBackToLogin = true;
                // session
                this.SessionConfig = new SessionConfig(requestContext.HttpContext.Session, requestContext.HttpContext.Request);
                // client
                UserContract dataUser = null;
                bool sessionOk = Authentication.Instance.CheckSession(this.SessionConfig.Token, ref dataUser);
                // The bool returned by CheckSession is replaced here, so only whether dataUser
                // came back non-null decides the outcome.
                sessionOk = (dataUser) == null ? false : true;
                if (sessionOk)
                {
                    flagBackToLogin = false;
                    FormsAuthentication.SetAuthCookie(dataUser.Token, false);
                    Authentication.Instance.SetUserDataSession(this.SessionConfig, dataUser);
                }


                // plugin/library
                MyValidateRequestFrontEnd ValidateRequest = new MyValidateRequestFrontEnd(this.Url, requestContext.HttpContext);
                // This is called on both paths: with true when no user was returned, and with
                // false after the cookie and session were refreshed.
                ValidateRequest.IsValid(flagBackToLogin);

            }
        }
    }
}
