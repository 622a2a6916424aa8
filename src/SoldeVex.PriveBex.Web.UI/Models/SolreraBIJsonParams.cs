/*
 * Mutable data holder grouping a method name, dataset and table names, and a Parameter object.
 */
namespace SoldeVex.PriveBex.Web.UI.Models
{
    public class SolreraBIJsonParams
    {
        public string MethodName { get; set; }
        
        public string DatasetName { get; set; }

        public string TableName { get; set; }

        public Parameter Parameters { get; set; }
    }
}
