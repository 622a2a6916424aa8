/*
 * Supplies a fixed map of language codes to display names. Each new instance is built with the
 * same two entries.
 */
using System.Collections.Generic;
using System.Web;

namespace SoldeVex.PriveBex.Web.UI.Models
{
    public class Languages
    {
        private Dictionary<string, string> _language;

        public Dictionary<string, string> Language
        {
            get { return _language; }
            set { _language = value; }
        }

        public Languages()
        {
            // Every instance gets its own dictionary, and the public setter can replace it, even
            // with null.
            Language = new Dictionary<string, string>()
            {
                {"EN", "English"},
                {"IDN", "Indonesia"}
            };
        }
    }
}
