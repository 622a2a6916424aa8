/*
 * Calls the generic service gateways and helpers against services on the loopback address. The
 * checks cover what each one returns: echoed parameters from Invoke and Api, message and identity
 * values from DevtController, and SOAHelper results for both a refused connection and an asmx
 * string answer. The last test shows which input shapes ServiceDictionary turns into row
 * dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Newtonsoft.Json.Linq;
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.Web;
using SoldeVex.PriveBex.Web.UI.Controllers;
using Xunit;

namespace SoldeVex.PriveBex.Web.UI.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void InvokeAndApiReturnTheServiceAnswerToTheGivenMethodAndParameters()
        {
            var value = Guid.NewGuid().ToString("N");
            var site = new Site();

            // The third argument is a query string of parameters, and the service answers with one
            // row that echoes them.
            var invoked = BrowserJson.Row(site.Controller<InvokeServiceController>().Invoke("Element.asmx", "CheckValue", "Value=" + value + "&Kind=A").Data);
            // Api answers, inside data, with the controller, method and parameter it was asked
            // for.
            var api = (Dictionary<string, object>)BrowserJson.Read(site.Controller<ApiServiceController>().Api("Employee", "Find", "id=" + value).Data)["data"];

            Assert.Equal(value, invoked["Value"]);
            Assert.Equal("A", invoked["Kind"]);
            Assert.Equal("Employee/Find", api["controller"] + "/" + api["method"]);
            Assert.Equal("id=" + value, api["parameter"]);
        }

        [Fact]
        public void SmallServicesGiveTheMessageWithItsParameterTheClientIdTheLanguageAndTheUser()
        {
            var param = Guid.NewGuid().ToString("N");
            // The object initializer adds to the existing Session dictionary instead of replacing
            // it.
            var devt = new Site { Session = { { "UserName", "alice" } } }.Controller<DevtController>();

            // The text of message "000001" is expected with the parameter appended after "Data
            // saved: ".
            var message = (Dictionary<string, object>)BrowserJson.Read(devt.GetMessageData("000001", param).Data)["data"];

            Assert.Equal("Data saved: " + param, message["text"]);
            // The client ID and language are read from configuration, and the user from the
            // session's UserName.
            Assert.Equal("PRIVEBEX-WEB-01", devt.GetClientID());
            Assert.Equal("EN", devt.GetLangID());
            Assert.Equal("alice", devt.GetUser());
        }

        [Fact]
        public void SoaHelperGivesTheErrorOfAnUnreachableServiceAndUnwrapsTheAsmxString()
        {
            // The text holds markup, an ampersand, quotes and a plus sign; it is URL-encoded below
            // so it travels as one form field and must come back unchanged.
            var text = "<a & b> 'q' + \"" + Guid.NewGuid() + "\"";

            // Port 1 on loopback is expected to refuse the connection, and the helper to return
            // that error in its result instead of throwing.
            var down = SOAHelper.InvokeWebService("http://127.0.0.1:1", "X", "");
            var answer = SOAHelper.InvokeWebService("http://127.0.0.1:8090/Element.asmx", "CheckText", "Text=" + HttpUtility.UrlEncode(text));

            Assert.False(down.success);
            Assert.Equal(MessageType.Error, down.message.type);
            Assert.Contains("refused", down.message.text, StringComparison.OrdinalIgnoreCase);
            Assert.True(answer.success);
            Assert.Equal("Echo of 1 field(s)", answer.message.text);
            // data is an ArrayList of row dictionaries, and totalRecords counts them.
            Assert.Equal(text, ((Dictionary<string, object>)((ArrayList)answer.data)[0])["Text"]);
            Assert.Equal(1, answer.totalRecords);
        }

        [Fact]
        public void ServiceDictionaryReadsRowsFromJsonTextAndFromParsedData()
        {
            var rows = ServiceDictionary.Instance;
            var parsed = new ArrayList { new Dictionary<string, object> { { "A", "x" } }, new Dictionary<string, object> { { "A", "y" } } };

            // JSON numbers come back as int, so they equal the boxed 1 and 2; a long would not.
            Assert.Equal(new object[] { 1, 2 }, rows.DeserializeDictionary("[{\"A\":1},{\"A\":2}]").Select(r => r["A"]));
            // A single JSON object yields exactly one row.
            Assert.Equal("b", rows.DeserializeDictionary("{\"A\":\"b\"}").Single()["A"]);
            Assert.Equal(new object[] { "x", "y" }, rows.DeserializeDictionary(JToken.Parse("[{\"A\":\"x\"},{\"A\":\"y\"}]")).Select(r => r["A"]));
            // An ArrayList of dictionaries, or one dictionary on its own, is taken as already
            // parsed rows.
            Assert.Equal(new object[] { "x", "y" }, rows.DeserializeDictionary(parsed).Select(r => r["A"]));
            Assert.Equal("x", rows.DeserializeDictionary(parsed[0]).Single()["A"]);
            // null gives an empty sequence, not null.
            Assert.Empty(rows.DeserializeDictionary(null));
        }
    }
}
