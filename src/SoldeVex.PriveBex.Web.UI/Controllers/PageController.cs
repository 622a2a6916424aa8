/*
 * Renders a page built from static files. The id selects ~/Pages/{id}.html, which must exist or an
 * exception is raised, plus optional {id}.css, {id}.js, {id}_plugin.js and {id}_doc_ready.js files
 * in the same folder. Three shared scripts under ~/scripts are read the same way for every page.
 * The view receives the file contents as strings rather than URLs, along with the HTML file's
 * server path in HtmlUrl and the id as page title and MenuID.
 */
using System;
using System.IO;
using System.Web.Mvc;

namespace SoldeVex.PriveBex.Web.UI.Controllers
{
    /// <summary>
    /// for dynamic html
    /// </summary>
    public class PageController : BaseAuthController
    {
        public ActionResult Index(string id)
        {
            string folder = "Pages";
            string folderUsingSolreraUtil = "scripts";
            ViewBag.PageTitle = id;
            ViewData["MenuID"] = id;
            // The format puts id at {0} and the folder at {1}, so an id of "Home" maps to
            // ~/Pages/Home.html.
            var fileName = Server.MapPath(string.Format("~/{1}/{0}.html", id, folder));
            if (!System.IO.File.Exists(fileName))
            {
                // A missing HTML file fails the request with an exception naming the id; every
                // other file is optional.
                throw new Exception(string.Format("Page name : {0} , does not exist.", id));
            }
            ViewData["HtmlUrl"] = fileName;
            string cssData = string.Empty;
            string jsData = string.Empty;
            string jsPluginCode = string.Empty;
            string jsDocReadyCode = string.Empty;
            string utilCode = string.Empty;
            string extAjaxCode = string.Empty;
            string utilJsonCode = string.Empty;
            var cssName = Server.MapPath(string.Format("~/{1}/{0}.css", id, folder));
            var jsName = Server.MapPath(string.Format("~/{1}/{0}.js", id, folder));
            var _jsPluginFile = Server.MapPath(string.Format("~/{1}/{0}_plugin.js", id, folder));
            var _jsDocReadyFile = Server.MapPath(string.Format("~/{1}/{0}_doc_ready.js", id, folder));
            // These formats contain no {0}, so id is ignored and the same shared files load for
            // every page.
            var _utilFile = Server.MapPath(string.Format("~/{1}/SolreraLoader.js", id, folderUsingSolreraUtil));
            var _ExtAjaxFile = Server.MapPath(string.Format("~/{1}/SolreraUtil.Ext.Ajax.js", id, folderUsingSolreraUtil));
            var _utilFileJson = Server.MapPath(string.Format("~/{1}/SolreraUtil.js", id, folderUsingSolreraUtil));

            // A missing optional file leaves its ViewData entry as an empty string, never null.
            if (System.IO.File.Exists(cssName))
            {
                cssData = System.IO.File.ReadAllText(cssName);
            }
            if (System.IO.File.Exists(jsName))
            {
                jsData = System.IO.File.ReadAllText(jsName);
            }
            if (System.IO.File.Exists(_jsPluginFile))
            {
                jsPluginCode = System.IO.File.ReadAllText(_jsPluginFile);
            }
         
            if (System.IO.File.Exists(_jsDocReadyFile))
            {
                jsDocReadyCode = System.IO.File.ReadAllText(_jsDocReadyFile);
            }
            if (System.IO.File.Exists(_utilFile))
            {
                utilCode = System.IO.File.ReadAllText(_utilFile);
            }
            if (System.IO.File.Exists(_ExtAjaxFile))
            {
                extAjaxCode = System.IO.File.ReadAllText(_ExtAjaxFile);
            }

            if (System.IO.File.Exists(_utilFileJson))
            {
                utilJsonCode = System.IO.File.ReadAllText(_utilFileJson);
            }

            ViewData["CssCode"] = cssData;
            ViewData["JsCode"] = jsData;
            ViewData["JsPluginCode"] = jsPluginCode;
            ViewData["JsCodeDocReady"] = jsDocReadyCode;
            ViewData["utilCode"] = utilCode;
            ViewData["ExtAjax"] = extAjaxCode;
            ViewData["UtilJson"] = utilJsonCode;
            return View();
        }
    }
}
