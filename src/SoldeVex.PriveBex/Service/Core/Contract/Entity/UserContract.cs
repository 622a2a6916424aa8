/*
 * The user data Login and CheckSession read from the service answer.
 */
namespace SoldeVex.PriveBex.Service.Core.Contract.Entity
{
    public class UserContract
    {
        public string Token { get; set; }

        public string LdapID { get; set; }

        public string UserName { get; set; }

        public string LangId { get; set; }
    }
}
