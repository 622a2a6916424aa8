/*
 * Thin Json.NET wrappers: JsonToDataTable returns an empty table when the text is the JSON literal
 * null, and objectToJson serialises any object.
 */
using System.Data;
using Newtonsoft.Json;

namespace SoldeVex.PriveBex.Common
{
    public static class JSONHelper
    {
        public static DataTable JsonToDataTable(string json)
        {
            return JsonConvert.DeserializeObject<DataTable>(json) ?? new DataTable();
        }

        public static string objectToJson(object data)
        {
            return JsonConvert.SerializeObject(data);
        }
    }
}
