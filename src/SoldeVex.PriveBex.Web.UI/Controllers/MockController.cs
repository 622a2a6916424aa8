/*
 * Serves mockup pages built from static files under ~/Mockup that are named after the requested
 * id. Menu maps the id to an .html path and reads optional .css, .js, _plugin.js and _doc_ready.js
 * companions into ViewData. A companion whose file is absent is left as an empty string.
 * GridFormAboveBelow only renders its view.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    public class MockController : BaseAuthController
    {
        public ActionResult GridFormAboveBelow()
        {
            return View();
        }

        public ActionResult Menu(string id)
        {
            ViewBag.PageTitle = id;
            ViewData["MenuID"] = id;
            // The HTML file is handed over as a physical path and is not read here, unlike the CSS
            // and JS companions below.
            ViewData["HtmlUrl"] = Server.MapPath(String.Format("~/Mockup/{0}.html", id));

            // Empty defaults mean a missing companion file yields an empty string in ViewData
            // rather than null.
            String CssCode = String.Empty;
            String JsCode = String.Empty;
            String JsPluginCode = String.Empty;
            String JsCodeDocReady = String.Empty;

            // For example, id "orders" maps to ~/Mockup/orders.css, orders.js, orders_plugin.js
            // and orders_doc_ready.js.
            var sCssPath = Server.MapPath(String.Format("~/Mockup/{0}.css", id));
            var sJsPath = Server.MapPath(String.Format("~/Mockup/{0}.js", id));
            var sJsPluginPath = Server.MapPath(String.Format("~/Mockup/{0}_plugin.js", id));
            var sJsDocReadyPath = Server.MapPath(String.Format("~/Mockup/{0}_doc_ready.js", id));

            if (System.IO.File.Exists(sCssPath))
            {
                CssCode = System.IO.File.ReadAllText(sCssPath);
            }

            if (System.IO.File.Exists(sJsPath))
            {
                JsCode = System.IO.File.ReadAllText(sJsPath);
            }

            if (System.IO.File.Exists(sJsPluginPath))
            {
                JsPluginCode = System.IO.File.ReadAllText(sJsPluginPath);
            }

            if (System.IO.File.Exists(sJsDocReadyPath))
            {
                JsCodeDocReady = System.IO.File.ReadAllText(sJsDocReadyPath);
            }

            ViewData["CssCode"] = CssCode;
            ViewData["JsCode"] = JsCode;
            ViewData["JsPluginCode"] = JsPluginCode;
            ViewData["JsCodeDocReady"] = JsCodeDocReady;

            return View();
        }
    }
}
