using System.Web.Security;

namespace Daltemex.QuickLink.WebSite.Interfaces
{
    /// <summary>
    /// The forms authentication the site signs users in and out with.
    /// </summary>
    public interface IFormsAuthenticationService
    {
        void SetAuthCookie(string userName, bool createPersistentCookie);

        string Encrypt(FormsAuthenticationTicket ticket);

        string FormsCookiePath { get; }

        string FormsCookieName { get; }

        void SignOut();
    }
}
