/*
 * Exposes ASP.NET forms authentication through IFormsAuthenticationService; every member forwards
 * directly to the matching static FormsAuthentication member with no added logic.
 */
using System.Web.Security;
using Daltemex.QuickLink.WebSite.Interfaces;

namespace Daltemex.QuickLink.WebSite.Services
{
    public class FormsAuthenticationService : IFormsAuthenticationService
    {
        public void SetAuthCookie(string userName, bool createPersistentCookie)
        {
            FormsAuthentication.SetAuthCookie(userName, createPersistentCookie);
        }

        public string Encrypt(FormsAuthenticationTicket ticket)
        {
            return FormsAuthentication.Encrypt(ticket);
        }

        public string FormsCookiePath
        {
            get { return FormsAuthentication.FormsCookiePath; }
        }

        public string FormsCookieName
        {
            get { return FormsAuthentication.FormsCookieName; }
        }

        public void SignOut()
        {
            FormsAuthentication.SignOut();
        }
    }
}
