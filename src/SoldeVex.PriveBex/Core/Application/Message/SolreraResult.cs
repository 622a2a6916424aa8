/*
 * Shape of every service-tier answer: a success flag, a message the constructor sets so it is not
 * null at creation, loosely typed data and a total record count. When Json.NET reads a
 * SolreraResult, PlainDataConverter turns data into dictionaries, ArrayLists and plain values;
 * JavaScriptSerializer ignores the attribute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SoldeVex.PriveBex.Core.Application.Message
{
    public enum MessageType
    {
        Info,
        Error
    }

    public class SolreraMessage
    {
        public MessageType type { get; set; }

        public string text { get; set; }
    }

    public class SolreraResult
    {
        public SolreraResult()
        {
            message = new SolreraMessage();
        }

        public bool success { get; set; }

        public SolreraMessage message { get; set; }

        [JsonConverter(typeof(PlainDataConverter))]
        public object data { get; set; }

        public int totalRecords { get; set; }
    }

    /// <summary>
    /// Reads data as the plain values JavaScriptSerializer reads and writes (Dictionary, ArrayList), not as JTokens.
    /// </summary>
    public class PlainDataConverter : JsonConverter
    {
        /// <summary>
        /// With writing off, Json.NET writes data by its normal rules and WriteJson is never
        /// reached.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return ToPlain(JToken.Load(reader));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Works recursively: objects become Dictionary&lt;string, object&gt;, arrays become
        /// ArrayList, and other tokens give their value. For example, {"a":[1,"x"]} gives a
        /// dictionary whose a holds an ArrayList of 1 (as long) and "x".
        /// </summary>
        private static object ToPlain(JToken token)
        {
            if (token is JObject)
            {
                return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
            }
            if (token is JArray)
            {
                return new ArrayList(token.Select(ToPlain).ToList());
            }
            return ((JValue)token).Value;
        }
    }
}
