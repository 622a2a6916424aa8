using System.Web;

namespace SoldeVex.PriveBex.Web.UI.Models
{
    /// <summary>
    /// Holds one saved variant: its name, version, group, owning page and a data string. Version is
    /// held as a string, not a number.
    /// </summary>
    public class VariantData
    {
        private string _variant_name;
        private string _variant_version;
        private string _variant_group;
        private string _page_name;
        private string _data;

        public string variant_name
        {
            get { return _variant_name; }
            set { _variant_name = value; }
        }

        public string variant_version
        {
            get { return _variant_version; }
            set { _variant_version = value; }
        }
        public string variant_group
        {
            get { return _variant_group; }
            set { _variant_group = value; }
        }
        public string page_name
        {
            get { return _page_name; }
            set { _page_name = value; }
        }
        /// <summary>
        /// Stored as given. Nothing in this class parses or checks the contents.
        /// </summary>
        public string data
        {
            get { return _data; }
            set { _data = value; }
        }
        
    }
}
