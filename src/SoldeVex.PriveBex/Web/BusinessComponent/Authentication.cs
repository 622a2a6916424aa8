/*
 * Client for the service tier's sign-in methods through SOAHelper.InvokeService. Login and
 * CheckSession produce a UserContract, SetUserDataSession copies it into the session
 * configuration, and Logout ends the token's session without reading the answer.
 */
using SoldeVex.PriveBex.Common;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Service.Core.Contract.Entity;
using SoldeVex.PriveBex.Web.Util;

namespace SoldeVex.PriveBex.Web.BusinessComponent
{
    /// <summary>
    /// Sign-in and sessions, kept by the service tier's Authentication.asmx.
    /// </summary>
    public class Authentication
    {
        private const string Service = "Authentication.asmx";

        public static readonly Authentication Instance = new Authentication();

        public UserContract Login(string clientId, string userName, string password, string langId, string portType, ref string errorMessage)
        {
            SolreraResult result = SOAHelper.InvokeService(Service, "Login", "ClientID", clientId, "UserName", userName, "Password", password, "LangId", langId, "PortType", portType);
            if (!result.success)
            {
                // On failure errorMessage takes the service text, never null, and null is
                // returned; on success errorMessage keeps its value.
                errorMessage = result.message.text ?? string.Empty;
                return null;
            }
            // A successful answer without data still yields a UserContract with null fields, not
            // null.
            return SOAHelper.DataAs<UserContract>(result);
        }

        public bool CheckSession(string token, ref UserContract dataUser)
        {
            SolreraResult result = SOAHelper.InvokeService(Service, "CheckSession", "Token", token);
            // data is checked first, so dataUser is null unless a user came back, and the return
            // value mirrors it.
            dataUser = result.success && result.data != null ? SOAHelper.DataAs<UserContract>(result) : null;
            return dataUser != null;
        }

        public void SetUserDataSession(SessionConfig sessionConfig, UserContract dataUser)
        {
            // dataUser must not be null; the language is also written under the
            // SolreraDashboardLangId session key.
            sessionConfig.Token = dataUser.Token;
            sessionConfig.UserName = dataUser.UserName;
            sessionConfig.LangId = dataUser.LangId;
            sessionConfig.Session["SolreraDashboardLangId"] = dataUser.LangId;
        }

        public void Logout(string token)
        {
            SOAHelper.InvokeService(Service, "Logout", "Token", token);
        }
    }
}
