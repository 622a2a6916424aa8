/*
 * Wraps the HTTP session so the token, user name and language id are read and written through
 * typed properties under fixed keys. Reads go through Read, which turns a missing session or key
 * into an empty string; setters write straight to the session.
 */
using System.Web;

namespace SoldeVex.PriveBex.Web.Util
{
    /// <summary>
    /// The signed-in user's values, kept in the session.
    /// </summary>
    public class SessionConfig
    {
        public SessionConfig(HttpSessionStateBase session)
        {
            Session = session;
        }

        /// <summary>
        /// The request argument is ignored, and this overload only passes the session on.
        /// </summary>
        public SessionConfig(HttpSessionStateBase session, HttpRequestBase request) : this(session)
        {
        }

        internal HttpSessionStateBase Session { get; private set; }

        public string Token
        {
            get { return Read("Token"); }
            set { Session["Token"] = value; }
        }

        public string UserName
        {
            get { return Read("UserName"); }
            set { Session["UserName"] = value; }
        }

        public string LangId
        {
            get { return Read("LangId"); }
            set { Session["LangId"] = value; }
        }

        private string Read(string key)
        {
            return Session == null || Session[key] == null ? string.Empty : Session[key].ToString();
        }
    }
}
