/*
 * Groups the field names, filter conditions and sort fields of a data request, plus one raw data
 * string. The arrays stay null until a caller sets them.
 */
namespace SoldeVex.PriveBex.Web.UI.Models
{
    public class Parameter
    {
        private string[] _fields;
        private string[] _whereConditions;
        private string[] _sortFields;
        private string _data;
        public string[] fields
        {
            get { return _fields; }
            set { _fields = value; }
        }
        public string[] whereConditions
        {
            get { return _whereConditions; }
            set { _whereConditions = value; }
        }
        public string[] sortFields
        {
            get { return _sortFields; }
            set { _sortFields = value; }
        }
        public string data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
}
