/*
 * Reads the ClientID app setting from the application's configuration on each access; a missing
 * key gives null.
 */
using System.Configuration;

namespace SoldeVex.PriveBex.Web.BusinessComponent
{
    public class WebDataConfig
    {
        public static readonly WebDataConfig Instance = new WebDataConfig();

        public string ClientID
        {
            get { return ConfigurationManager.AppSettings["ClientID"]; }
        }
    }
}
