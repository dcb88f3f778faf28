/*
 * Drives AccountController through the WebSite fixture to check sign-in and sign-out. A directory
 * account with the right password gets a secure, HTTP-only cookie, a ticket naming the user and
 * their level, a session flag in the application state and a data pipe client. Signing out calls
 * the forms sign-out; when it ends the last session, the application state is left empty and the
 * pipe has no clients. A wrong password or an unknown user gets the login view back and no ticket.
 */
using System.Linq;
using System.Web.Mvc;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.WebSite.Controllers;
using Moq;
using Xunit;

/// <summary>
/// Signing in and out through the account controller, against the site's directory file.
/// </summary>
public class AccountTests
{
    [Fact]
    public void SignInIssuesTheTicketOfTheDirectoryAccountAndOpensTheDataPipe()
    {
        using (var site = new WebSite())
        {
            var account = site.Controller<AccountController>(null);
            var result = account.Login(new UserLogOnPage { UserName = "edna", Password = "edna-pass" }, null);

            Assert.Equal("Home", ((RedirectToRouteResult)result).RouteValues["controller"]);
            var cookie = account.Response.Cookies[".QUICKLINK"];
            Assert.True(cookie.Secure && cookie.HttpOnly);
            Assert.Equal("ticket-1", cookie.Value);
            var ticket = site.Tickets.Single();
            Assert.Equal("Edna Editor", ticket.Name);
            // The user data holds the level first and the account's identifier last, separated by
            // bars.
            Assert.StartsWith("Editor|", ticket.UserData);
            Assert.EndsWith("|S-1-5-21-3000-1002", ticket.UserData);
            Assert.True(site.Application["session-anonymous"]);
            // The pipe's client count is polled rather than read once, because it may change only
            // after Login returns.
            Assert.True(SpinWait(() => WebSite.DataPipe.ClientCount > 0));

            site.Controller<AccountController>("edna").LogOff();
            site.Forms.Verify(f => f.SignOut());
        }
    }

    [Fact]
    public void SigningOutTheLastSessionClosesTheDataPipe()
    {
        using (var site = new WebSite())
        {
            // Seeds the application state with one session entry; after LogOff the test expects
            // the state to be empty.
            site.Application["session-Ada Admin"] = true;
            var result = site.Controller<AccountController>("admin").LogOff();

            Assert.Equal("Login", ((RedirectToRouteResult)result).RouteValues["action"]);
            Assert.Empty(site.Application);
            Assert.True(SpinWait(() => WebSite.DataPipe.ClientCount == 0));
        }
    }

    /// <summary>
    /// Covers an empty password, a wrong password and an account the directory does not know.
    /// </summary>
    [Theory]
    [InlineData("admin", "")]
    [InlineData("admin", "wrong")]
    [InlineData("nobody", "nobody-pass")]
    public void SignInWithoutTheRightPasswordIsRefused(string userName, string password)
    {
        using (var site = new WebSite())
        {
            var account = site.Controller<AccountController>(null);
            var result = (ViewResult)account.Login(new UserLogOnPage { UserName = userName, Password = password }, null);

            Assert.Equal("Login", result.ViewName);
            Assert.False(account.ModelState.IsValid);
            Assert.Empty(site.Tickets);
        }
    }

    /// <summary>
    /// Waits up to 5000 ms for the condition and returns false on timeout, so the surrounding
    /// Assert.True reports the failure.
    /// </summary>
    private static bool SpinWait(System.Func<bool> condition)
    {
        return System.Threading.SpinWait.SpinUntil(condition, 5000);
    }
}
