/*
 * Carries the values for one download: CSS class, file type, link target and HTML data. None of
 * them is validated or set to a default.
 */
using System.Web;

namespace SoldeVex.PriveBex.Web.UI.Models
{
    public class DownloadParameter
    {
        private string _cSSClassName;
        private string _fileType;
        private string _href;
        private string _htmldata;
        public string CSSClassName
        {
            get { return _cSSClassName; }
            set { _cSSClassName = value; }
        }
        public string FileType
        {
            get { return _fileType; }
            set { _fileType = value; }
        }
        /// <summary>
        /// The names href and htmldata are lowercase, and they are the member names that binders
        /// and serializers match.
        /// </summary>
        public string href
        {
            get { return _href; }
            set { _href = value; }
        }
        public string htmldata
        {
            get { return _htmldata; }
            set { _htmldata = value; }
        }   
    }
}
