/*
 * Sets up two Web API routes, tried in order. A URL with an action name goes to the first route.
 * Any other URL falls through to the controller-plus-id route.
 */
using System.Net.Http.Headers;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SoldeVex.PriveBex.Web.UI
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Web API routes
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional },
                constraints: new { action = @"[A-Za-z_]\w*" }
            );

            // Catches URLs the first route rejects. For example, api/orders/5 fails there because
            // "5" does not fit the action pattern, and api/orders has no action at all. Both match
            // here.
            config.Routes.MapHttpRoute(
                name: "DefaultApi2",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );


        }
    }
}
