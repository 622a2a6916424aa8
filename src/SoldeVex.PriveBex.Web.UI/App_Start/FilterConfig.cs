/*
 * Registers MVC's HandleErrorAttribute as a global filter, so every controller action gets its
 * exception handling.
 */
using System.Web;
using System.Web.Mvc;

namespace SoldeVex.PriveBex.Web.UI
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
