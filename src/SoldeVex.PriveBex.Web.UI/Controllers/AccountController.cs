/*
 * Handles sign-in and sign-out for the web UI. The POST Login action collects client address
 * details and the posted credentials, asks Authentication.Instance to log the user in, and records
 * the attempt through the SaveLoginLog web service. On success it sets the forms cookie and the
 * session data, then redirects. Logout ends the session with Authentication.Instance, records it
 * through UpdateLoginLog, and then clears the session and the forms cookie. Because the class
 * derives from BaseController, SessionConfig is built in Initialize before any action runs.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using System.Web.Security;
using SoldeVex.PriveBex.Business.Util;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Service.Core.Contract.Entity;
using SoldeVex.PriveBex.Web.BusinessComponent;
using SoldeVex.PriveBex.Web.Util;
using System.Configuration;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class AccountController : BaseController
    {
        [HttpGet]
        [ValidateInput(true)]
        public ActionResult Login()
        {
            return View();
        }

        [HttpPost]
        public ActionResult Login(FormCollection form)
        {
            string ipAddress = "", port = "", userName = "", message = "", host = "";
            int portNumber;

            ipAddress = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            // Builds "forwarded / remote" from both headers, using "-" when there is no
            // X-Forwarded-For header. With no proxy, the result is "- / " followed by REMOTE_ADDR.
            // This value replaces the one read on the line above.
            ipAddress = (Request.ServerVariables["HTTP_X_FORWARDED_FOR"] == null
                            ? "-"
                            : Request.ServerVariables["HTTP_X_FORWARDED_FOR"].ToString()) + " / " + Request.ServerVariables["REMOTE_ADDR"];

            host = Request.ServerVariables["REMOTE_HOST"];
            portNumber = Request.Url.Port;

            string at = string.Empty;
            string token = string.Empty;
            string username = form["username"];
            string password = form["password"];
            string lang = form["language"];
            string state = "S";
            string errorMessage = string.Empty;
            // The language is set before the login call so that the service's error text can
            // follow it. It is set again on success.
            LangData.LangId = lang.ToString();
            string portType = ConfigurationManager.AppSettings["PortType"].ToLower();

            // errorMessage comes back by reference. A null result means the login failed, and the
            // code below relies on that.
            var data = Authentication.Instance.Login(WebDataConfig.Instance.ClientID, username, password, lang, portType, ref errorMessage);

            bool isLogin = data == null ? false : true;
            string url = string.Empty;

            if (!isLogin)
            {
                state = "E";
            }
            else
            {
                token  = data.Token;
                at = data.LdapID;
            }
            // locked user
            bool isLocked = false;
            // errorMessage must not be null here. It starts as string.Empty and changes only
            // through the ref argument. The account counts as locked when the lowered text
            // contains "loc" or "kunci", and that flag is used only in the log entry.
            string lowerErrorMessage = errorMessage.ToLower();
            if (lowerErrorMessage.Contains("loc"))
            {
                isLocked = true;
            }
            else if (lowerErrorMessage.Contains("kunci"))
            {
                isLocked = true;
            }

            // Save User Log
            string parameters;
            // Values are joined as name=value pairs separated by '&'. On failure the Token is
            // empty and the Status is "E".
            parameters = "UserName=" + username + "&Token=" + token + "&IP=" + ipAddress + "&Host=" + host +
          "&Port=" + portNumber + "&Status=" + state + "&Locked=" + isLocked + "&langid=" + lang + "&ErrorMessage=" + errorMessage;

            string url_Service = "UserControl.asmx";
            string serviceAction = "SaveLoginLog";
            string jsonParameters = parameters + "&OutputType=JSON";
            // The attempt is logged before any redirect, so both failed and successful logins are
            // recorded.
            SolreraResult res = SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + url_Service, serviceAction, jsonParameters);

            if (!isLogin)
            {
                if (string.IsNullOrWhiteSpace(errorMessage))
                {
                    // Gives the user a default message when the service gave no reason.
                    errorMessage = "Please try again.";
                }
            }
            else
            {
                LangData.LangId = lang.ToString();
                // cookies
                FormsAuthentication.SetAuthCookie(data.Token, false);
                //login/session
                Authentication.Instance.SetUserDataSession(this.SessionConfig, data);

                // The literal "undefined" from the client counts as no return URL. Only local URLs
                // are followed, and anything else goes to Home/Index.
                url = Request.QueryString["returnUrl"] != "undefined" ? Request.QueryString["returnUrl"] : "";

                // redirect
                if (!string.IsNullOrWhiteSpace(url) && Url.IsLocalUrl(url))
                {
                    return Redirect(url);
                }

                return RedirectToAction("Index", "Home");
            }
            // Only failed logins reach this point. The Login view shows the alert text.
            ViewData["Alert"] = errorMessage;

            return View();
        }

        [HttpGet]
        public ActionResult Logout()
        {
            // invalidate
            Authentication.Instance.Logout(this.SessionConfig.Token);
            // Log Out
            string username = this.SessionConfig.UserName;
            // The user name and token are read before Session.Clear below, because they would be
            // gone afterwards.
            string token = this.SessionConfig.Token;
            string parameters = "UserName=" + username + "&Token=" + token;
            string url_Service = "UserControl.asmx";
            string serviceAction = "UpdateLoginLog";
            string jsonParameters = parameters + "&OutputType=JSON";
            JsonResult jsonData = Json(SOAHelper.InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + url_Service, serviceAction, jsonParameters));

            // cookies
            this.Session.Clear();
            // The session is cleared first and the forms cookie is then removed, so the next
            // request sees neither.
            FormsAuthentication.SignOut();

            return RedirectToAction("Index", "Home");
        }
        public ActionResult Locked()
        {
            return View();
        }
    }
}
