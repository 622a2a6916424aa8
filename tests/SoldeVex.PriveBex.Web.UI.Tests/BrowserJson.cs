using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace SoldeVex.PriveBex.Web.UI.Tests
{
    /// <summary>
    /// An action's answer as the browser reads it: the JSON MVC writes (JavaScriptSerializer), read back,
    /// from a JsonResult, its data, or JSON text.
    /// </summary>
    public static class BrowserJson
    {
        /// <summary>
        /// Without int.MaxValue the serializer would refuse answers longer than its default of
        /// 2,097,152 characters.
        /// </summary>
        private static readonly JavaScriptSerializer Serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

        public static dynamic Read(object answer)
        {
            var result = answer as JsonResult;
            // A string is parsed as JSON. Anything else is serialized and read back, so tests see
            // the same dictionaries and arrays a browser would.
            return Serializer.DeserializeObject(answer as string ?? Serializer.Serialize(result != null ? result.Data : answer));
        }

        public static string Text(object answer)
        {
            return Read(answer)["message"]["text"];
        }

        public static List<Dictionary<string, object>> Rows(object answer)
        {
            return ((IEnumerable)Read(answer)["data"]).Cast<Dictionary<string, object>>().ToList();
        }

        public static Dictionary<string, object> Row(object answer)
        {
            return Rows(answer)[0];
        }
    }
}
