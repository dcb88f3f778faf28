/*
 * Handles sign-in against Active Directory and sign-out, issuing an encrypted forms-authentication
 * cookie and keeping a shared record of signed-in sessions that decides when the data pipe is
 * opened and closed. A successful login validates the credentials through the user manager, writes
 * the cookie, marks the session as signed in inside the "LoginSessionCount" dictionary held in
 * application state, and opens the data pipe. Logging off signs out and removes the session's
 * entry. If no signed-in session remains and the pipe configuration does not ask to stay
 * connected, it disconnects both links and stops the pipe's task. Both steps touch the dictionary
 * and the pipe only when the dictionary already exists in application state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.Constants;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Exceptions;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.WebSite.App_Start;
using Daltemex.QuickLink.WebSite.Interfaces;

namespace Daltemex.QuickLink.WebSite.Controllers
{
    public class AccountController : BaseController
    {
        #region Private Members

        private readonly ILogService _logService;
        private readonly IUserManager _userManager;

        private readonly IFormsAuthenticationService _formAuthService;
        private readonly DataPipe.IDataPipeService _dataPipeService;
        private readonly IDataPipeManager _dataPipeManager;

        #endregion

        #region Public Methods

        public AccountController(ILogService logService, IUserManager userManager, 
            IFormsAuthenticationService formAuthService, IBrandingManager brandManager, Daltemex.QuickLink.DataPipe.IDataPipeService dataPipeService, IDataPipeManager dataPipeManager)
            : base(brandManager, userManager)
        {
            _logService = logService;
            _userManager = userManager;
            _formAuthService = formAuthService;
            _dataPipeService = dataPipeService;
            _dataPipeManager = dataPipeManager;
        }

        [AllowAnonymous]
        public ActionResult Index()
        {
            return RedirectToAction("Login");
        }

        [AllowAnonymous]
        public ActionResult Login(string id)
        {
            // Users who are already signed in skip the form and go to Home; the optional id is
            // handed to the view unchanged.
            if (!Request.IsAuthenticated)
            {
                ViewBag.Title = Resources.Account.PageTitle;
                ViewBag.Id = id;
                return View("Login");
            }
            return RedirectToAction("Index", "Home");
        }

        [AllowAnonymous]
        [ValidateAntiForgeryToken]
        [HttpPost]
        [ValidateInput(false)]
        [QuickLinkHandleError]
        public ActionResult Login(UserLogOnPage user, string returnUrl)
        {
            ViewBag.Title = Resources.Account.PageTitle;

            // Checked before the try block, so the catch, which reads user.UserName for logging,
            // never runs with a null model.
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            try
            {
                if (ModelState.IsValid)
                {
                    // Passed by ref and filled in by the validation; the cookie is built from
                    // whatever object it holds after a successful call.
                    IUser logOnUser = new Security.ActiveDirectoryMember();
                    var IsValidUser_Ad = _userManager.TryValidateActiveDirectoryMember(user.UserName, user.Password, ref logOnUser);
                    if (IsValidUser_Ad)
                    {
                        RegisterAuthenticationCookieForUser(logOnUser);
                        var applicationState = HttpContext.ApplicationInstance.Application;
                        if (applicationState["LoginSessionCount"] != null)
                        {
                            var loginSessionCount = (Dictionary<string, bool>)applicationState["LoginSessionCount"];
                            // The same dictionary instance is shared by every request, hence the
                            // lock; add-or-set keeps exactly one entry per session, always true.
                            lock (loginSessionCount)
                            {
                                if (!loginSessionCount.ContainsKey(Session.SessionID))
                                {
                                    loginSessionCount.Add(Session.SessionID, true);
                                }
                                else
                                {
                                    loginSessionCount[Session.SessionID] = true;
                                }
                            }
                            applicationState["LoginSessionCount"] = loginSessionCount;
                            // Opened on every successful login while the dictionary exists, not
                            // only the first one.
                            _dataPipeService.Open();
                        }

                        // Only a local URL is followed, so a returnUrl naming another host falls
                        // through to Home with an empty Id.
                        if (Url.IsLocalUrl(returnUrl))
                        {
                            return Redirect(returnUrl);
                        }

                        return RedirectToAction("Index", "Home", new { Id = String.Empty });
                    }
                }

                // Reached both for an invalid model and for rejected credentials, so both show the
                // same message and redisplay the submitted model.
                ModelState.AddModelError(String.Empty, Resources.HomeController.IndexIncorrectLoginErrorMessage);
                return View("Login", user);
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodInfo.GetCurrentMethod(), new[] { user.UserName, returnUrl });
                throw;
            }

        }

        [HttpGet]
        public ActionResult LogOff()
        {
            try
            {
                // Sign-out comes first, so the user is signed out even if a later data-pipe step
                // throws.
                _formAuthService.SignOut();
                var applicationState = HttpContext.ApplicationInstance.Application;
                if (applicationState["LoginSessionCount"] != null)
                {
                    var loginSessionCount = (Dictionary<string, bool>)applicationState["LoginSessionCount"];
                    bool anySignedIn;
                    lock (loginSessionCount)
                    {
                        loginSessionCount.Remove(Session.SessionID);
                        // Entries are only ever set to true, so any remaining entry means another
                        // session is still signed in.
                        anySignedIn = loginSessionCount.ContainsValue(true);
                    }
                    applicationState["LoginSessionCount"] = loginSessionCount;
                    if (!anySignedIn)
                    {
                        var currentDataPipeConfig = _dataPipeManager.GetDataPipeConfig();
                        // A missing configuration or StayConnected set to true leaves the pipe
                        // running.
                        if (currentDataPipeConfig != null && !currentDataPipeConfig.StayConnected)
                        {
                            _dataPipeService.DisconnectPrimary();
                            _dataPipeService.DisconnectBackup();
                            _dataPipeService.StopTask();
                        }
                    }
                }

                return RedirectToAction("Login");
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodInfo.GetCurrentMethod());
                throw;
            }
        }

        private void RegisterAuthenticationCookieForUser(IUser user)
        {
            const int version = 1;
            string roles = user.DisplayName;

            // The ticket lasts the configured forms timeout from now and is not persistent; for
            // permission level 2, id 15 and inherited ids 3 and 7, the user data reads "2|15|3,7|"
            // followed by the unique identifier, formatted with invariant culture.
            var ticket = new FormsAuthenticationTicket(version,
            roles,
            DateTime.Now,
            DateTime.Now.AddMinutes(FormsAuthentication.Timeout.TotalMinutes), false, String.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "{0}|{1}|{2}|{3}",
                    user.PermissionLevel,
                    user.Id,
                    String.Join(",", user.InheritedUserIdList),
                    user.UniqueIdentifier), _formAuthService.FormsCookiePath);

            string hashCookies = _formAuthService.Encrypt(ticket);
            HttpCookie cookie = new HttpCookie(_formAuthService.FormsCookieName, hashCookies);

            // HttpOnly keeps the cookie from page scripts, and Secure makes the browser send it
            // only over HTTPS.
            cookie.HttpOnly = true;
            cookie.Secure = true;

            Response.Cookies.Add(cookie);
        }

        #endregion
    }
}
