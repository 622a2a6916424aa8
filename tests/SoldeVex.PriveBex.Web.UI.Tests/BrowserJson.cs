using System.Collections;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace SoldeVex.PriveBex.Web.UI.Tests
{
    /// <summary>
    /// An action's answer as the browser reads it: the JSON MVC writes (JavaScriptSerializer), read back.
    /// </summary>
    public static class BrowserJson
    {
        public static Dictionary<string, object> Read(object data)
        {
            var serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            return serializer.Deserialize<Dictionary<string, object>>(data as string ?? serializer.Serialize(data));
        }

        public static Dictionary<string, object> Row(object data, int index = 0)
        {
            return (Dictionary<string, object>)((IList)Read(data)["data"])[index];
        }

        public static IList Rows(object data)
        {
            return (IList)Read(data)["data"];
        }
    }
}
