using System.Web;
using System.Web.Mvc;

namespace SoldeVex.PriveBex.Web.Util
{
    public class MyValidateRequestFrontEnd
    {
        private readonly UrlHelper url;
        private readonly HttpContextBase httpContext;

        public MyValidateRequestFrontEnd(UrlHelper url, HttpContextBase httpContext)
        {
            this.url = url;
            this.httpContext = httpContext;
        }

        /// <summary>
        /// Sends the browser to the login page, keeping the requested URL, when it has to sign in again.
        /// </summary>
        public bool IsValid(bool backToLogin)
        {
            if (backToLogin)
            {
                httpContext.Response.Redirect(url.Action("Login", "Account", new { returnUrl = httpContext.Request.RawUrl }));
            }
            return !backToLogin;
        }
    }
}
