/*
 * Builds MVC controllers over an HTTP context made of Moq objects whose state lives in this Site's
 * public fields. Session reads and writes go to Session, posted files come from Files, Redirect
 * lands in RedirectedTo, and MapPath resolves under WebRoot. A test fills these fields, calls
 * Controller<T>, runs an action, then reads the same fields back. One Site can build several
 * controllers, and they share that state. The static constructor runs once, before any Site is
 * used, and resets where ConfigurationManager reads its settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Moq;
using Xunit;
using SoldeVex.PriveBex.Web.Util;

// One test at a time: Site hands the configuration back from System.Web once, and the stand-in's store is shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoldeVex.PriveBex.Web.UI.Tests
{
    /// <summary>
    /// A request as the site hands it to a controller behind the licence check: form, query, files, session,
    /// the site's routes, and a web root under the test's output folder for Server.MapPath.
    /// </summary>
    public class Site
    {
        /// <summary>
        /// Every MapPath result, and the tests' page, mockup and upload folders, sit under the
        /// "web" folder of the test output directory.
        /// </summary>
        public static readonly string WebRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "web");

        /// <summary>
        /// Request.QueryString returns this same collection, so entries added after a controller is
        /// built are still seen.
        /// </summary>
        public NameValueCollection QueryString = new NameValueCollection();
        /// <summary>
        /// Controllers and tests share this dictionary through the session, so each sees the
        /// other's writes.
        /// </summary>
        public Dictionary<string, object> Session = new Dictionary<string, object>();
        /// <summary>
        /// Maps a form file field name to a file name and its content.
        /// </summary>
        public Dictionary<string, Tuple<string, byte[]>> Files = new Dictionary<string, Tuple<string, byte[]>>();
        public string RawUrl = "/";
        /// <summary>
        /// Response.Redirect sets this; it keeps its last value until the next redirect or until a
        /// test clears it.
        /// </summary>
        public string RedirectedTo;

        static Site()
        {
            // Mono's System.Web, once started (HttpRuntime), reads ConfigurationManager from the web application's
            // Web.config, and there is no web application here: start it, then give ConfigurationManager back this App.config.
            RuntimeHelpers.RunClassConstructor(typeof(HttpRuntime).TypeHandle);
            // Both members are non-public and found by reflection; if either is absent, the
            // configuration system is left as it was.
            var change = typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.NonPublic | BindingFlags.Static);
            var client = typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem");
            if (change != null && client != null)
            {
                // A fresh ClientConfigurationSystem makes ConfigurationManager read this test
                // assembly's App.config again.
                change.Invoke(null, new[] { Activator.CreateInstance(client, true) });
            }
        }

        /// <summary>
        /// Each call makes a new context over the shared Site fields. The controller is not
        /// initialised here; Initialize does that for tests that need it.
        /// </summary>
        public T Controller<T>() where T : Controller, new()
        {
            var session = new Mock<HttpSessionStateBase>();
            // A missing key reads as null instead of throwing.
            session.Setup(s => s[It.IsAny<string>()]).Returns<string>(k => Session.ContainsKey(k) ? Session[k] : null);
            session.SetupSet(s => s[It.IsAny<string>()] = It.IsAny<object>()).Callback<string, object>((k, v) => Session[k] = v);
            session.Setup(s => s.Remove(It.IsAny<string>())).Callback<string>(k => Session.Remove(k));
            session.Setup(s => s.Clear()).Callback(() => Session.Clear());

            var files = new Mock<HttpFileCollectionBase>();
            // The lambda runs on each lookup, so every Request.Files[name] gets a new posted file
            // whose stream starts at position 0; an unknown name gives null.
            files.Setup(f => f[It.IsAny<string>()]).Returns<string>(name => Files.ContainsKey(name) ? PostedFile(Files[name].Item1, Files[name].Item2) : null);

            var request = new Mock<HttpRequestBase>();
            request.Setup(r => r.QueryString).Returns(QueryString);
            request.Setup(r => r.Files).Returns(files.Object);
            // Fixed loopback values for any code that reads the caller's address or host.
            request.Setup(r => r.ServerVariables).Returns(new NameValueCollection { { "REMOTE_ADDR", "127.0.0.1" }, { "REMOTE_HOST", "localhost" } });
            request.Setup(r => r.Url).Returns(new Uri("http://127.0.0.1:8080" + RawUrl));
            request.Setup(r => r.RawUrl).Returns(RawUrl);
            request.Setup(r => r.ApplicationPath).Returns("/");

            var response = new Mock<HttpResponseBase>();
            response.Setup(r => r.Cache).Returns(new Mock<HttpCachePolicyBase>().Object);
            // URLs pass through unchanged, so UrlHelper output is the bare route path.
            response.Setup(r => r.ApplyAppPathModifier(It.IsAny<string>())).Returns<string>(u => u);
            // Redirect only records the target; it neither throws nor ends the response, so the
            // action carries on after it.
            response.Setup(r => r.Redirect(It.IsAny<string>())).Callback<string>(u => RedirectedTo = u);

            var server = new Mock<HttpServerUtilityBase>();
            // Leading '~' and '/' characters are stripped before joining, so "~/Pages/leave.html"
            // maps to WebRoot\Pages\leave.html.
            server.Setup(s => s.MapPath(It.IsAny<string>())).Returns<string>(p => Path.Combine(WebRoot, p.TrimStart('~', '/')));

            var context = new Mock<HttpContextBase>();
            context.Setup(c => c.Request).Returns(request.Object);
            context.Setup(c => c.Response).Returns(response.Object);
            context.Setup(c => c.Session).Returns(session.Object);
            context.Setup(c => c.Server).Returns(server.Object);
            // The dictionary is created once at setup, so every read of Items in this context sees
            // the same one.
            context.Setup(c => c.Items).Returns(new Dictionary<object, object>());

            var routes = new RouteCollection();
            // The site's own routes are registered, so URL helpers resolve as they do on the site.
            RouteConfig.RegisterRoutes(routes);
            // The RouteData is empty: no controller or action values are set.
            var requestContext = new RequestContext(context.Object, new RouteData());
            var controller = new T();
            controller.ControllerContext = new ControllerContext(requestContext, controller);
            controller.Url = new UrlHelper(requestContext, routes);
            // Only a public instance field named SessionConfig is found; a controller without one
            // skips this, and it is given the same session and request as the context.
            var sessionConfig = typeof(T).GetField("SessionConfig");
            if (sessionConfig != null)
            {
                sessionConfig.SetValue(controller, new SessionConfig(session.Object, request.Object));
            }
            return controller;
        }

        /// <summary>
        /// Runs the controller's Initialize, as MVC does before every action.
        /// </summary>
        public void Initialize(Controller controller)
        {
            // Initialize is protected on Controller, so reflection reaches it with the request
            // context that Controller<T> set.
            typeof(Controller).GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(controller, new object[] { controller.ControllerContext.RequestContext });
        }

        /// <summary>
        /// The stream is made once per posted file, so a second read from the same object carries
        /// on where the first stopped; SaveAs always writes the full content to the given path.
        /// </summary>
        private static HttpPostedFileBase PostedFile(string fileName, byte[] content)
        {
            var file = new Mock<HttpPostedFileBase>();
            file.Setup(f => f.FileName).Returns(fileName);
            file.Setup(f => f.ContentType).Returns("application/octet-stream");
            file.Setup(f => f.ContentLength).Returns(content.Length);
            file.Setup(f => f.InputStream).Returns(new MemoryStream(content));
            file.Setup(f => f.SaveAs(It.IsAny<string>())).Callback<string>(path => File.WriteAllBytes(path, content));
            return file.Object;
        }
    }
}
