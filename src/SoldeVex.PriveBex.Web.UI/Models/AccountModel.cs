/*
 * Holds the login form's posted values. Model validation fails when the user name, password or
 * language is missing. RememberMe is optional and is false when not posted.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SoldeVex.PriveBex.Web.UI.Models
{
    public class LoginModel
    {
        private string _userName;
        private string _password;
        private bool _rememberMe;
        private string _language;

        [Display(Name = "User name")]
        [Required]
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        /// <summary>
        /// The Password data type tells MVC editor templates to render a masked input.
        /// </summary>
        [DataType(DataType.Password)]
        [Display(Name = "Password")]
        [Required]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        [Display(Name = "Remember me?")]
        public bool RememberMe
        {
            get { return _rememberMe; }
            set { _rememberMe = value; }
        }

        /// <summary>
        /// Required, so a login post without a language fails validation like a missing credential.
        /// </summary>
        [Required]
        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }
    }
}
