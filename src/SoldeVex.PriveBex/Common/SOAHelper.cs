/*
 * Posts form-encoded requests to the service tier and reads each answer into a SolreraResult.
 * InvokeService builds the body from name/value pairs and the WebServiceApiUrl2 address, while
 * InvokeWebService and ApiControllerService post a ready body to a given address. All of them go
 * through Post, which unwraps XML, parses JSON and turns any failure into an unsuccessful result.
 * DataAs then converts the loosely typed data into the caller's type.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml.Linq;
using Newtonsoft.Json;
using SoldeVex.PriveBex.Core.Application.Message;

namespace SoldeVex.PriveBex.Common
{
    /// <summary>
    /// Calls the service tier: ASMX methods and the Web API, both answering a SolreraResult.
    /// </summary>
    public static class SOAHelper
    {
        public static SolreraResult InvokeWebService(string url, string methodName, string parameters)
        {
            return Post(url + "/" + methodName, parameters);
        }

        public static SolreraResult ApiControllerService(string url, string methodName, string parameter)
        {
            return Post(url + "/" + methodName, parameter);
        }

        /// <summary>
        /// Calls a method of a service at WebServiceApiUrl2 with named values: row lists go as JSON, every value URL-encoded.
        /// </summary>
        internal static SolreraResult InvokeService(string serviceName, string methodName, params object[] namesAndValues)
        {
            StringBuilder parameters = new StringBuilder();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                object value = namesAndValues[i + 1];
                // Strings and null pass as they are, bool and int through ToString, anything else
                // as JSON; for example, true becomes True, 5 becomes 5, and a list of two rows
                // becomes a JSON array. A null value leaves the name with an empty value.
                string text = value is string || value == null ? (string)value : value is bool || value is int ? value.ToString() : JsonConvert.SerializeObject(value);
                parameters.Append(namesAndValues[i]).Append("=").Append(HttpUtility.UrlEncode(text)).Append("&");
            }
            // OutputType=JSON always closes the body, so the trailing & from the loop never
            // dangles; for example, ObjectClass O and Token t give
            // ObjectClass=O&Token=t&OutputType=JSON.
            parameters.Append("OutputType=JSON");
            return InvokeWebService(ConfigurationManager.AppSettings["WebServiceApiUrl2"] + "/" + serviceName, methodName, parameters.ToString());
        }

        /// <summary>
        /// The answer's data as the type the caller declares.
        /// </summary>
        internal static T DataAs<T>(SolreraResult result) where T : new()
        {
            // Serialising data back to JSON and reading it as T turns the plain dictionaries and
            // lists into typed objects; no data gives a new T.
            return result.data == null ? new T() : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(result.data));
        }

        private static SolreraResult Post(string address, string body)
        {
            SolreraResult result = new SolreraResult();
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    string answer = client.UploadString(address, body ?? string.Empty).Trim();
                    // An answer wrapped in XML is replaced by the text of its root element before
                    // JSON parsing.
                    if (answer.StartsWith("<"))
                    {
                        answer = XDocument.Parse(answer).Root.Value;
                    }
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    // Lifts JavaScriptSerializer's default length limit so large answers are read.
                    serializer.MaxJsonLength = int.MaxValue;
                    result = serializer.Deserialize<SolreraResult>(answer) ?? result;
                    if (result.message == null)
                    {
                        result.message = new SolreraMessage();
                    }
                }
            }
            catch (Exception ex)
            {
                // Network, HTTP status and parse failures all end here, so Post never throws and
                // callers check success instead.
                result.success = false;
                result.message.type = MessageType.Error;
                result.message.text = ex.Message;
            }
            return result;
        }
    }
}
