/*
 * Normalises a service answer's data into a list of row dictionaries, whatever shape it arrives
 * in.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using Newtonsoft.Json.Linq;

namespace SoldeVex.PriveBex.Core.Web
{
    /// <summary>
    /// Reads rows from JSON text or from a service answer's data already parsed.
    /// </summary>
    public class ServiceDictionary
    {
        public static readonly ServiceDictionary Instance = new ServiceDictionary();

        public IEnumerable<Dictionary<string, object>> DeserializeDictionary(object data)
        {
            // Text and Json.NET tokens are reparsed with JavaScriptSerializer so they reach the
            // checks below as dictionaries and arrays.
            if (data is string || data is JToken)
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                serializer.MaxJsonLength = int.MaxValue;
                data = serializer.DeserializeObject(data.ToString());
            }
            Dictionary<string, object> row = data as Dictionary<string, object>;
            if (row != null)
            {
                // A single object is treated as one row.
                return new List<Dictionary<string, object>> { row };
            }
            IEnumerable rows = data as IEnumerable;
            // Non-dictionary elements are dropped, and null or a scalar gives an empty list; for
            // example, [{...}, 3] yields one row.
            return rows == null ? new List<Dictionary<string, object>>() : rows.OfType<Dictionary<string, object>>().ToList();
        }
    }
}
