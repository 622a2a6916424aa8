/*
 * Shows the licensing notice page: the license text from WebState replaces a default message when
 * it is not blank, and the result is wrapped in a paragraph for the view.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using SoldeVex.PriveBex.Web.Util;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class InfoController : Controller
    {
        public ActionResult Index()
        {
            StringBuilder sb = new StringBuilder();
            // The message is HTML, as the line-break tag in the default shows.
            string msg = "This Application is not licensed well.<br/> Please contact Your HR Information System Department to use This Application. " ;
            if (!string.IsNullOrWhiteSpace(WebState.LicenseInfo))
            {
                msg = WebState.LicenseInfo;
            }
            sb.Append("<p>");
            sb.Append(msg);
            sb.Append("</p>");

            ViewBag.Info = sb.ToString();
            
            return View();
        }

    }
}
