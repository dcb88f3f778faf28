/*
 * Builds a working QuickLink web site for controller tests. A Unity container is wired by the
 * site's Bootstrapper and pointed at this instance's QuickLinkSite databases; the shared data-pipe
 * port is written into settings, and directory identities are placed in groups. Controller<T>
 * resolves a controller, signs the user in through SignIn, builds a mocked HttpContext around that
 * principal and the posted form, matches it against one static route table, and runs the
 * controller's own OnActionExecuting. Forms authentication is a mock whose encrypted tickets
 * collect in Tickets. Application state is one dictionary shared by every context of an instance,
 * while session values live only for one Controller call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Script.Serialization;
using System.Web.Security;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.ConnectionStrings;
using Daltemex.QuickLink.Constants;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.WebSite;
using Daltemex.QuickLink.WebSite.App_Start;
using Daltemex.QuickLink.WebSite.Areas.ApproveMessages;
using Daltemex.QuickLink.WebSite.Areas.Auditing;
using Daltemex.QuickLink.WebSite.Areas.DefineMessages;
using Daltemex.QuickLink.WebSite.Areas.EditMessages;
using Daltemex.QuickLink.WebSite.Areas.ManageUsers;
using Daltemex.QuickLink.WebSite.Areas.Options;
using Daltemex.QuickLink.WebSite.Areas.Preferences;
using Daltemex.QuickLink.WebSite.Helpers;
using Daltemex.QuickLink.WebSite.Interfaces;
using DataPipeServer;
using Moq;
using Unity;

/// <summary>
/// Gives tests the same request context the managers receive from the site, built from a principal
/// such as SignIn returns.
/// </summary>
internal static class PrincipalExtensions
{
    /// <summary>The request context the site gives the managers for the signed-in user.</summary>
    public static Daltemex.QuickLink.IRequestContext Context(this ClaimsPrincipal principal)
    {
        return QuickLinkPrincipal.RequestContext(principal, new Uri("http://127.0.0.1/"));
    }
}

/// <summary>
/// The site as its start joins it: the container of its Bootstrapper over new databases in a temporary
/// folder (QuickLinkSite), the site's directory file, its routes, and the data-pipe server stand-in on
/// 127.0.0.1, which the data pipe of the process opens once. The directory's "admin" is an administrator,
/// "Reception" (carl, rita) a member of the contributors and "Sign Editors" (edna) of the editors.
/// </summary>
internal sealed class WebSite : IDisposable
{
    /// <summary>
    /// Group ids as GetGroupById takes them; the constructor refers to the same ids through the
    /// strings "0", "2" and "3".
    /// </summary>
    public const long Administrators = 1, Editors = 2, Contributors = 3;

    /// <summary>
    /// Created on the first read of DataPipe and shared by every WebSite in the process; Dispose
    /// does not stop it, so it stays up until the process ends.
    /// </summary>
    private static readonly Lazy<DataPipeServerHost> Server = new Lazy<DataPipeServerHost>(() =>
    {
        var server = new DataPipeServerHost(0);
        server.Start();
        return server;
    });

    /// <summary>
    /// Static, so the areas and routes are registered once and every instance matches against the
    /// same table.
    /// </summary>
    private static readonly RouteCollection SiteRoutes = Routes();
    /// <summary>
    /// Each instance gets its own databases in its own folder, which Dispose removes with the site.
    /// </summary>
    private readonly QuickLinkSite _site = new QuickLinkSite();
    private readonly string _root;

    public WebSite()
    {
        // Kept for Folder and for the APPL_PHYSICAL_PATH server variable of every mocked request.
        _root = _site.Folder;
        Container = new UnityContainer();
        Bootstrapper.RegisterTypes(Container);
        // Registered after Bootstrapper.RegisterTypes, so these named instances replace any
        // registrations Bootstrapper made under the same type and name.
        Container.RegisterInstance<IQuickLinkConnectionString>("QuickLinkConnection", _site.Main);
        Container.RegisterInstance<IQuickLinkConnectionString>("AuditLogConnection", _site.AuditLog);
        Container.RegisterInstance<IQuickLinkConnectionString>("NotificationsConnection", _site.Notifications);
        // Reading DataPipe starts the shared server, and its port is stored as the site's
        // DataPipePort setting. Invariant formatting keeps a port such as 5000 free of group
        // separators.
        _site.Execute(_site.Main, "UPDATE [ApplicationSettings] SET [Value] = @V WHERE [Name] = 'DataPipePort'", "@V", DataPipe.Port.ToString(CultureInfo.InvariantCulture));
        // Resolved after the connection strings are registered, so the manager works on this
        // instance's databases.
        var groups = Container.Resolve<IGroupManager>();
        // Each pair is an identifier and a group. "0" marks a single user (IsGroup false) added to
        // group 1, Administrators. Any other value is parsed as the group id and the identifier is
        // stored as a group, so "3" puts it in Contributors and "2" in Editors.
        foreach (var member in new[] { new[] { "S-1-5-21-3000-1001", "0" }, new[] { "S-1-5-21-3000-2002", "3" }, new[] { "S-1-5-21-3000-2001", "2" } })
        {
            groups.AssociateUserToGroup(new User { UniqueIdentifier = member[0], IsGroup = member[1] != "0" }, groups.GetGroupById(member[1] == "0" ? 1 : long.Parse(member[1]), false), "set-up");
        }

        // The same dictionary is placed in every request's application state, so login-session
        // entries made during one Controller call remain visible in the next.
        Application = new Dictionary<string, bool>();
        Forms = new Mock<IFormsAuthenticationService>();
        Forms.Setup(f => f.FormsCookieName).Returns(".QUICKLINK");
        Forms.Setup(f => f.FormsCookiePath).Returns("/");
        // Each encrypted ticket is recorded, and the cookie value names its place: the first
        // becomes "ticket-1", matching Tickets[0].
        Forms.Setup(f => f.Encrypt(It.IsAny<FormsAuthenticationTicket>())).Returns<FormsAuthenticationTicket>(t =>
        {
            Tickets.Add(t);
            return "ticket-" + Tickets.Count;
        });
        // Registered last, so controllers resolved afterwards get this mock instead of the real
        // service.
        Container.RegisterInstance(Forms.Object);
    }

    /// <summary>The forms authentication of the site, which needs ASP.NET's runtime: the tickets it was given.</summary>
    public Mock<IFormsAuthenticationService> Forms { get; private set; }

    /// <summary>
    /// Tickets in the order the site encrypted them.
    /// </summary>
    public List<FormsAuthenticationTicket> Tickets { get; } = new List<FormsAuthenticationTicket>();

    public static DataPipeServerHost DataPipe
    {
        get { return Server.Value; }
    }

    public IUnityContainer Container { get; private set; }

    public QuickLinkSite Data
    {
        get { return _site; }
    }

    /// <summary>The signed-in sessions of the site's application state.</summary>
    public Dictionary<string, bool> Application { get; private set; }

    /// <summary>A folder of the site's, under the temporary folder.</summary>
    public string Folder(string name)
    {
        // CreateDirectory does nothing when the folder already exists, so repeated calls return
        // the same existing path.
        var path = Path.Combine(_root, name);
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>
    /// A controller of the container for a request of the user (anonymous when null), who is also the thread's
    /// user as the site's start makes it, primed as the action filters prime it; form holds the posted fields.
    /// </summary>
    public T Controller<T>(string userName, NameValueCollection form = null, string url = "http://127.0.0.1/") where T : Controller
    {
        // Resolved before sign-in, so a user without access makes SignIn throw after the
        // controller is built.
        var controller = Container.Resolve<T>();
        var user = userName == null ? null : SignIn(userName);
        // Left set after return. A null user clears it for anonymous requests.
        System.Threading.Thread.CurrentPrincipal = user;
        var context = HttpContext(user, form ?? new NameValueCollection(), new Uri(url));
        // When no route matches the URL, an empty RouteData still lets the controller context be
        // built.
        var route = SiteRoutes.GetRouteData(context) ?? new RouteData();
        controller.ControllerContext = new ControllerContext(context, route, controller);
        controller.Url = new UrlHelper(new RequestContext(context, route), SiteRoutes);
        // Model binding reads the posted fields through this provider, with invariant culture for
        // numbers and dates.
        controller.ValueProvider = new NameValueCollectionValueProvider(form ?? new NameValueCollection(), CultureInfo.InvariantCulture);
        ((IActionFilter)controller).OnActionExecuting(new ActionExecutingContext(controller.ControllerContext, new Mock<ActionDescriptor>().Object, new Dictionary<string, object>()));
        // The controller's own OnActionExecuting has run by now, so whatever it prepares before an
        // action is in place.
        return controller;
    }

    /// <summary>The principal of the directory account as its sign-in ticket gives it.</summary>
    public ClaimsPrincipal SignIn(string userName)
    {
        IUser user = null;
        // Validation succeeds only for directory accounts whose password is the name with this
        // suffix. Any other account throws below.
        var password = userName + "-pass";
        // On success the manager fills user through the ref parameter; the ticket below reads it.
        if (!Container.Resolve<IUserManager>().TryValidateActiveDirectoryMember(userName, password, ref user))
        {
            throw new InvalidOperationException(userName + " has no access.");
        }

        // Version 1, named by display name, valid for an hour and not persistent. The user data
        // joins level, id, inherited ids and identifier with '|'. Id 5 with inherited ids 3 and 7
        // gives "<level>|5|3,7|<identifier>".
        var ticket = new FormsAuthenticationTicket(1, user.DisplayName, DateTime.Now, DateTime.Now.AddHours(1), false,
            string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}", user.PermissionLevel, user.Id, string.Join(",", user.InheritedUserIdList), user.UniqueIdentifier));
        // The principal comes straight from the ticket and does not go through the Forms mock, so
        // SignIn adds nothing to Tickets.
        return QuickLinkPrincipal.FromTicket(ticket);
    }

    /// <summary>The data of a JSON answer, by name.</summary>
    public static IDictionary<string, object> Json(ActionResult result)
    {
        var serializer = new JavaScriptSerializer();
        // The serialize and deserialize round trip turns the anonymous object of a JsonResult into
        // a name-keyed dictionary. Any other result type throws InvalidCastException on the cast.
        return serializer.Deserialize<Dictionary<string, object>>(serializer.Serialize(((JsonResult)result).Data));
    }

    public static NameValueCollection Form(params string[] pairs)
    {
        var form = new NameValueCollection();
        // Reads names and values in twos; a trailing name without a value is dropped. Repeated
        // names are both kept, so Form("a", "1", "a", "2") reads back as "1,2".
        for (var i = 0; i + 1 < pairs.Length; i += 2)
        {
            form.Add(pairs[i], pairs[i + 1]);
        }

        return form;
    }

    /// <summary>An unused port of 127.0.0.1, for a server of the test's own.</summary>
    public static int FreePort()
    {
        // Port 0 lets the system choose a free port. The listener is stopped before returning, so
        // the caller's own server can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        // Only this instance's databases are released; the shared data-pipe server keeps running.
        _site.Dispose();
    }

    private HttpContextBase HttpContext(ClaimsPrincipal user, NameValueCollection form, Uri url)
    {
        var request = new Mock<HttpRequestBase>();
        request.Setup(r => r.Url).Returns(url);
        request.Setup(r => r.RawUrl).Returns(url.PathAndQuery);
        request.Setup(r => r.AppRelativeCurrentExecutionFilePath).Returns("~" + url.AbsolutePath);
        request.Setup(r => r.PathInfo).Returns(string.Empty);
        request.Setup(r => r.ApplicationPath).Returns("/");
        request.Setup(r => r.IsAuthenticated).Returns(user != null);
        request.Setup(r => r.Form).Returns(form);
        request.Setup(r => r.QueryString).Returns(new NameValueCollection());
        request.Setup(r => r.Headers).Returns(new NameValueCollection());
        // The physical path is the site folder with a trailing separator, the form a physical
        // application path takes.
        request.Setup(r => r.ServerVariables).Returns(new NameValueCollection { { "APPL_PHYSICAL_PATH", _root + Path.DirectorySeparatorChar } });
        request.Setup(r => r.Cookies).Returns(new HttpCookieCollection());
        var response = new Mock<HttpResponseBase>();
        // SetupProperty keeps whatever status code the controller writes, starting from 200.
        response.SetupProperty(r => r.StatusCode, 200);
        response.Setup(r => r.Cookies).Returns(new HttpCookieCollection());
        response.Setup(r => r.Cache).Returns(new Mock<HttpCachePolicyBase>().Object);
        // Paths are returned unchanged, so URLs made by UrlHelper carry no cookieless session
        // segment.
        response.Setup(r => r.ApplyAppPathModifier(It.IsAny<string>())).Returns<string>(p => p);
        var session = new Mock<HttpSessionStateBase>();
        // The session id comes from the user name. The store below is new on every call, though,
        // so session values never carry from one Controller call to the next.
        session.Setup(s => s.SessionID).Returns("session-" + (user == null ? "anonymous" : user.Identity.Name));
        var values = new Hashtable();
        session.Setup(s => s[It.IsAny<string>()]).Returns<string>(k => values[k]);
        // Reads and writes go to the same Hashtable, and a key never written reads as null.
        session.SetupSet(s => s[It.IsAny<string>()] = It.IsAny<object>()).Callback<string, object>((k, v) => values[k] = v);
        var instance = new HttpApplication();
        // Every request's application instance holds the shared Application dictionary under the
        // login-session key.
        instance.Application[ApplicationStateKeys.LoginSessionCount] = Application;
        var context = new Mock<HttpContextBase>();
        context.Setup(c => c.ApplicationInstance).Returns(instance);
        context.Setup(c => c.Request).Returns(request.Object);
        context.Setup(c => c.Response).Returns(response.Object);
        context.Setup(c => c.Session).Returns(session.Object);
        context.Setup(c => c.Items).Returns(new Hashtable());
        // Settable, so code that replaces HttpContext.User keeps its value. Anonymous requests get
        // a principal whose identity has no authentication type and so is not authenticated.
        context.SetupProperty(c => c.User, (System.Security.Principal.IPrincipal)user ?? new ClaimsPrincipal(new ClaimsIdentity()));
        return context.Object;
    }

    private static RouteCollection Routes()
    {
        var routes = new RouteCollection();
        // Areas are registered before RouteConfig's routes. Routing takes the first match, so
        // their more specific routes must come ahead of the general ones.
        foreach (AreaRegistration area in new AreaRegistration[]
        {
            new ApproveMessagesAreaRegistration(), new AuditingAreaRegistration(), new DefineMessagesAreaRegistration(), new EditMessagesAreaRegistration(),
            new ManageUsersAreaRegistration(), new OptionsAreaRegistration(), new PreferencesAreaRegistration()
        })
        {
            area.RegisterArea(new AreaRegistrationContext(area.AreaName, routes));
        }

        RouteConfig.RegisterRoutes(routes);
        return routes;
    }
}
