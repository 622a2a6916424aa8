/*
 * Runs the application start-up and checks the site's behaviour when the licence is refused: the
 * info page shows the client ID, and each licensed controller's Initialize redirects to /Info. The
 * other tests write page and mockup files under Site.WebRoot. They then check that the Page and
 * Mock controllers put the HTML path, CSS text and script text into view data.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using SoldeVex.PriveBex.Web.UI.Controllers;
using SoldeVex.PriveBex.Web.Util;
using Xunit;

namespace SoldeVex.PriveBex.Web.UI.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartReadsTheRefusedLicenceAndEveryLicensedControllerSendsTheBrowserToInfo()
        {
            // Creating a Site first runs its static constructor, so the configuration is already
            // back on App.config when Application_Start reads it.
            var site = new Site();
            // Application_Start is non-public, so it is reached by reflection on a new
            // MvcApplication.
            typeof(MvcApplication).GetMethod("Application_Start", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new MvcApplication(), null);

            // Start-up keeps its licence verdict in WebState.Licensed, and here it is expected to
            // be refused.
            Assert.False(WebState.Licensed);
            var info = (ViewResult)site.Controller<InfoController>().Index();
            Assert.Contains("PRIVEBEX-WEB-01", (string)info.ViewBag.Info);
            foreach (Controller controller in new Controller[] { site.Controller<AccountController>(), site.Controller<HomeController>(), site.Controller<UploadController>(), site.Controller<InvokeServiceController>(), site.Controller<ApiServiceController>() })
            {
                // Cleared each time so a redirect left by the previous controller cannot satisfy
                // the check.
                site.RedirectedTo = null;
                // The redirect is expected during Initialize, which Controller<T> does not call,
                // so it is run here.
                site.Initialize(controller);
                Assert.Equal("/Info", site.RedirectedTo);
            }
        }

        [Fact]
        public void PageJoinsThePagesHtmlCssAndJsAndRefusesAMissingPage()
        {
            // CreateDirectory does nothing when the folder exists, and WriteAllText overwrites, so
            // repeated runs start from the same files.
            Directory.CreateDirectory(Path.Combine(Site.WebRoot, "Pages"));
            File.WriteAllText(Path.Combine(Site.WebRoot, "Pages", "leave.html"), "<div>leave</div>");
            File.WriteAllText(Path.Combine(Site.WebRoot, "Pages", "leave.css"), "div { color: red; }");
            File.WriteAllText(Path.Combine(Site.WebRoot, "Pages", "leave.js"), "var leave = 1;");
            var page = new Site().Controller<PageController>();

            var view = (ViewResult)page.Index("leave");

            // HtmlUrl is the mapped path of the HTML file, while CSS and JS are given as the
            // files' contents.
            Assert.Equal(Path.Combine(Site.WebRoot, "Pages", "leave.html"), view.ViewData["HtmlUrl"]);
            Assert.Equal("div { color: red; }", view.ViewData["CssCode"]);
            Assert.Equal("var leave = 1;", view.ViewData["JsCode"]);
            // Throws<Exception> matches only the exact Exception type, not a subclass.
            Assert.Contains("does not exist", Assert.Throws<Exception>(() => page.Index("nothing")).Message);
        }

        [Fact]
        public void MockMenuJoinsTheMockupsHtmlCssAndScripts()
        {
            // A fresh id per run keeps files from earlier runs from being picked up.
            var id = "m" + Guid.NewGuid().ToString("N");
            var folder = Directory.CreateDirectory(Path.Combine(Site.WebRoot, "Mockup")).FullName;
            // Only the style and three script parts are written; the HTML file is never created,
            // yet HtmlUrl is still expected as its mapped path.
            foreach (var part in new[] { ".css", ".js", "_plugin.js", "_doc_ready.js" })
            {
                File.WriteAllText(Path.Combine(folder, id + part), "/*" + part + "*/");
            }

            var view = (ViewResult)new Site().Controller<MockController>().Menu(id);

            Assert.Equal(Path.Combine(folder, id + ".html"), view.ViewData["HtmlUrl"]);
            // Each part's marker text must land under its own view data key, in the order the
            // parts were written.
            Assert.Equal(new[] { "/*.css*/", "/*.js*/", "/*_plugin.js*/", "/*_doc_ready.js*/" }, new[] { "CssCode", "JsCode", "JsPluginCode", "JsCodeDocReady" }.Select(k => view.ViewData[k]));
        }
    }
}
