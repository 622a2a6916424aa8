/*
 * Tests sign-in, sign-out, the home and error views, the session check and the redirect to login,
 * all on controllers built by Site. Login and Logout go through AccountRequest, which runs each
 * one in a fresh AppDomain and returns the resulting session as strings plus a "Redirect" entry.
 * Passing that dictionary back into a later Run lets Logout see the session that Login left. The
 * tests need configured users with known passwords, one of them locked, and a running login-log
 * web service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Service.Core.Contract.Entity;
using SoldeVex.PriveBex.Web.BusinessComponent;
using SoldeVex.PriveBex.Web.UI.Controllers;
using SoldeVex.PriveBex.Web.Util;
using Xunit;

namespace SoldeVex.PriveBex.Web.UI.Tests
{
    public class AccountTests
    {
        [Fact]
        public void SignInKeepsTheTokenLogsTheSignInAndSignOutEndsTheSession()
        {
            // Counts the user's successful sign-in log entries first, so the later comparison
            // shows this sign-in added an entry without relying on an absolute count.
            var logs = LoginLogs("bob");
            UserContract user = null;

            // An empty session and a null return URL make this a fresh sign-in that is expected to
            // land on Home/Index.
            var signedIn = AccountRequest.Run("Login", new Dictionary<string, string>(), "bob", "secret2", null);

            Assert.Equal("Home/Index", signedIn["Redirect"]);
            // CheckSession fills user through ref, so the token kept in the session must already
            // be live right after sign-in.
            Assert.True(Authentication.Instance.CheckSession(signedIn["Token"], ref user));
            Assert.Equal("bob", user.UserName);
            Assert.Equal("IDN", signedIn["LangId"]);
            Assert.True(LoginLogs("bob") > logs);
            // Hands the signed-in session back so Logout runs on it; Answer skips the Redirect key
            // when copying.
            var signedOut = AccountRequest.Run("Logout", signedIn, null, null, null);
            Assert.Equal("Home/Index", signedOut["Redirect"]);
            // Only the Redirect entry that Answer adds is left, so Logout must clear every session
            // key.
            Assert.Equal(new[] { "Redirect" }, signedOut.Keys);
            // The same token must fail CheckSession once the user has signed out.
            Assert.False(Authentication.Instance.CheckSession(signedIn["Token"], ref user));
            Assert.IsType<ViewResult>(new Site().Controller<AccountController>().Locked());
        }

        [Fact]
        public void HomeWelcomesTheSignedInUserAndTheErrorViewShowsTheId()
        {
            // A random name makes sure the welcome text can only come from the session value.
            var name = "user" + Guid.NewGuid().ToString("N");
            var id = Guid.NewGuid().ToString();
            var home = new Site { Session = { { "UserName", name }, { "LangId", "EN" } } }.Controller<HomeController>();
            var filters = new GlobalFilterCollection();

            FilterConfig.RegisterGlobalFilters(filters);

            Assert.Equal("Welcome back, " + name + "!", (string)((ViewResult)home.Index()).ViewBag.dataMsg);
            Assert.Equal(id, (string)((ViewResult)home.Error(id)).ViewBag.ErrorGuid);
            // Exactly one global filter is expected: a HandleErrorAttribute that shows the Error
            // view.
            Assert.Equal("Error", Assert.IsType<HandleErrorAttribute>(Assert.Single(filters).Instance).View);
        }

        [Fact]
        public void CekSaysWhetherTheUserHasASession()
        {
            // Signs in first so the check has a session to find; the random, never-used name below
            // must report none.
            AccountRequest.Run("Login", new Dictionary<string, string>(), "alice", "secret1", null);
            var cek = new Site().Controller<CekUserController>();

            var alice = (ContentResult)cek.Cek("alice");

            Assert.Equal("application/json", alice.ContentType);
            Assert.True((bool)BrowserJson.Row(alice.Content)["HasSession"]);
            Assert.False((bool)BrowserJson.Row(((ContentResult)cek.Cek("nobody" + Guid.NewGuid().ToString("N"))).Content)["HasSession"]);
        }

        [Fact]
        public void SignInRefusesAWrongPasswordAndALockedUserAndGoesBackToTheReturnUrl()
        {
            var site = new Site();

            var wrong = (ViewResult)SignIn(site, "alice", "wrong");
            var locked = (ViewResult)SignIn(site, "carol", "secret3");

            Assert.Equal("Invalid user name or password", wrong.ViewData["Alert"]);
            Assert.Contains("locked", (string)locked.ViewData["Alert"]);
            // Neither failed attempt may write anything to the session.
            Assert.Empty(site.Session);
            // A non-null return URL replaces the default Home/Index redirect.
            Assert.Equal("/Devt/GetUser", AccountRequest.Run("Login", new Dictionary<string, string>(), "alice", "secret1", "/Devt/GetUser")["Redirect"]);
        }

        [Fact]
        public void WithoutASessionABaseAuthControllerSendsTheBrowserToLoginWithTheReturnUrl()
        {
            // The query string shows that the whole raw URL, query included, is percent-encoded
            // into returnUrl.
            var site = new Site { RawUrl = "/Devt/GetUser?tab=1" };
            var devt = site.Controller<DevtController>();
            UserContract user = null;

            Assert.False(Authentication.Instance.CheckSession(devt.SessionConfig.Token, ref user));
            // IsValid(true) redirects and returns false; Site records the redirect target in
            // RedirectedTo.
            Assert.False(new MyValidateRequestFrontEnd(devt.Url, devt.HttpContext).IsValid(true));
            Assert.Equal("/Account/Login?returnUrl=%2FDevt%2FGetUser%3Ftab%3D1", site.RedirectedTo);
        }

        /// <summary>
        /// Shared with AccountRequest.Answer, which calls it inside the child AppDomain; the form
        /// always asks for the same language, which the sign-in test expects back as LangId.
        /// </summary>
        internal static ActionResult SignIn(Site site, string userName, string password)
        {
            return site.Controller<AccountController>().Login(new FormCollection { { "username", userName }, { "password", password }, { "language", "IDN" } });
        }

        private static int LoginLogs(string userName)
        {
            // Asks the login-log service for this user's entries with status S and returns only
            // the total count.
            return SOAHelper.InvokeWebService("http://127.0.0.1:8090/UserControl.asmx", "GetLoginLog", "UserName=" + userName + "&Status=S").totalRecords;
        }
    }

    /// <summary>
    /// Runs Account/Login or Logout as one request in an AppDomain of its own: they call FormsAuthentication, which
    /// outside a hosted site needs HttpContext.Current and the application path, state of the whole AppDomain (and on
    /// Mono its web configuration). Gives the session after the action and where the browser is sent.
    /// </summary>
    public class AccountRequest : MarshalByRefObject
    {
        /// <summary>
        /// The new domain reuses the current setup, so it loads the same assembly and
        /// configuration. Because AccountRequest is a MarshalByRefObject, CreateInstanceAndUnwrap
        /// returns a proxy and Answer runs in the child domain. The arguments and the returned
        /// dictionary are copied across the boundary. The finally unloads the domain even when
        /// Answer throws, so the app path and HttpContext.Current set there never reach other
        /// tests.
        /// </summary>
        public static Dictionary<string, string> Run(string action, Dictionary<string, string> session, string userName, string password, string returnUrl)
        {
            var domain = AppDomain.CreateDomain(action, null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var request = (AccountRequest)domain.CreateInstanceAndUnwrap(typeof(AccountRequest).Assembly.FullName, typeof(AccountRequest).FullName);
                return request.Answer(action, session, userName, password, returnUrl);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public Dictionary<string, string> Answer(string action, Dictionary<string, string> session, string userName, string password, string returnUrl)
        {
            // These AppDomain data keys give ASP.NET the application's physical and virtual path
            // that FormsAuthentication needs outside a hosted site.
            AppDomain.CurrentDomain.SetData(".appPath", Site.WebRoot);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            var site = new Site { QueryString = { { "returnUrl", returnUrl } } };
            // A minimal context for the root URL; response output goes to a StringWriter that is
            // then dropped.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            // Redirect is Answer's own output key, not a session value, so it is left out when a
            // previous answer is passed back in.
            foreach (var pair in session.Where(p => p.Key != "Redirect"))
            {
                site.Session[pair.Key] = pair.Value;
            }
            var account = site.Controller<AccountController>();
            var result = action == "Login" ? AccountTests.SignIn(site, userName, password) : account.Logout();
            // Values are turned into strings so the result can cross the AppDomain boundary; a
            // null value becomes "".
            var seen = site.Session.ToDictionary(p => p.Key, p => Convert.ToString(p.Value));
            var route = result as RedirectToRouteResult;
            // A route redirect becomes "controller/action", for example "Home/Index". Any other
            // result must be a RedirectResult, whose Url is returned as it is, such as
            // "/Devt/GetUser". Any other result type throws InvalidCastException here.
            seen["Redirect"] = route != null ? route.RouteValues["controller"] + "/" + route.RouteValues["action"] : ((RedirectResult)result).Url;
            return seen;
        }
    }
}
