/*
 * Builds one isolated QuickLink installation per test: three SQL Server Compact database files in
 * a fresh temporary folder, each created empty and filled by its scripts, plus a Unity container
 * that binds managers, repositories, permission services and notifiers to them. The constructor
 * must make the databases before Wire, because Wire registers the connection objects as named
 * instances that repository constructors resolve by name. Tests then resolve services, run their
 * own SQL with Execute, and add folders and members through the helpers. Dispose disposes the
 * container, closes SqlWrapper and deletes the whole folder, so the using block that owns a site
 * bounds its files.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using Daltemex.QuickLink;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.AuditLog.SqlServerCE;
using Daltemex.QuickLink.BusinessLogic;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.ConnectionStrings;
using Daltemex.QuickLink.DataAccess;
using Daltemex.QuickLink.DataAccess.ConnectionProvider;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Notification;
using Daltemex.QuickLink.Notification.Service;
using Daltemex.QuickLink.Permission;
using Daltemex.QuickLink.Permission.Interfaces;
using Daltemex.QuickLink.Permission.SqlServerCE;
using Daltemex.QuickLink.Security;
using Daltemex.QuickLink.Security.Interfaces;
using Daltemex.QuickLink.Thumbnail;
using Daltemex.QuickLink.Thumbnail.SqlServerCE;
using Unity;
using Unity.Injection;
using Unity.Lifetime;

/// <summary>
/// The three QuickLink databases, made in a temporary folder the way the configuration wizard makes
/// them (SqlCeEngine, then its scripts split on GO), and a container wired as the web site wires it.
/// </summary>
internal sealed class QuickLinkSite : IDisposable
{
    /// <summary>
    /// A new GUID per site keeps tests that run at the same time out of each other's files.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "quicklink-tests-" + Guid.NewGuid().ToString("N"));

    public QuickLinkSite()
    {
        Directory.CreateDirectory(_folder);
        // Scripts run in the listed order on one connection, so a later script can use tables that
        // an earlier one creates.
        Main = Create("QuickLink.sdf", "QuickLinkDatabase", "QuickLinkPermissionLevelsData", "QuickLinkGroupsAdmin", "QuickLinkGroupsEditor", "QuickLinkGroupsContributor", "ApplicationSettingData");
        AuditLog = Create("QuickLinkAuditLog.sdf", "QuickLinkAuditLogDatabase");
        Notifications = Create("QuickLinkNotification.sdf", "QuickLinkNotificationsDatabase");
        Container = Wire();
    }

    public TestConnection Main { get; private set; }

    public TestConnection AuditLog { get; private set; }

    public TestConnection Notifications { get; private set; }

    public IUnityContainer Container { get; private set; }

    public string Folder
    {
        get { return _folder; }
    }

    public T Resolve<T>()
    {
        return Container.Resolve<T>();
    }

    /// <summary>Runs SQL of the test's own on a database, e.g. to set the mail settings.</summary>
    public void Execute(TestConnection database, string sql, params object[] parameters)
    {
        // The connection comes from SqlWrapper and is not disposed together with the command.
        using (var command = new SqlCeCommand(sql, SqlWrapper.GetConnection(database)))
        {
            // Parameters come as name/value pairs: even slots are cast to string names and odd
            // slots are values. An odd count makes i + 1 run past the array and throw.
            for (int i = 0; i < parameters.Length; i += 2)
            {
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
            }

            command.ExecuteNonQuery();
        }
    }

    /// <summary>A zone's folders in the temporary folder: the library, holding the files named, and the destination.</summary>
    public ZoneTypeDetail ContentFolders(params string[] libraryFiles)
    {
        // The folder names are fixed per site, so every call shares one library and one
        // destination; only the library folder is created here.
        var detail = new ZoneTypeDetail { LibraryFolder = Path.Combine(_folder, "library"), DestinationFolder = Path.Combine(_folder, "sync") };
        Directory.CreateDirectory(detail.LibraryFolder);
        foreach (var file in libraryFiles)
        {
            // Each file holds its own name as text, which is enough for a copy to be found by
            // File.Exists.
            File.WriteAllText(Path.Combine(detail.LibraryFolder, file), file);
        }

        return detail;
    }

    /// <summary>Stores a user in a group; a user of the directory, with an e-mail address.</summary>
    public IUser AddMember(long groupId, string name)
    {
        // Address and identifier are both derived from the name, so the same name always yields
        // the same identifier.
        var user = new User { DisplayName = name, EmailAddress = name + "@example.test", UniqueIdentifier = "S-1-5-21-" + name };
        // The group is fetched by id with false, and the association is made in the name of
        // "admin"; the returned user's Id is whatever the association sets.
        Resolve<IGroupManager>().AssociateUserToGroup(user, Resolve<IGroupManager>().GetGroupById(groupId, false), "admin");
        return user;
    }

    public void Dispose()
    {
        // The container and SqlWrapper are closed before the recursive delete, which throws on
        // files still held open.
        Container.Dispose();
        SqlWrapper.Close();
        Directory.Delete(_folder, true);
    }

    private TestConnection Create(string file, params string[] scripts)
    {
        var connection = new TestConnection(Path.Combine(_folder, file));
        // CreateDatabase makes the empty .sdf file; the engine is needed only for that.
        using (var engine = new SqlCeEngine(connection.GetConnectionString()))
        {
            engine.CreateDatabase();
        }

        using (var sql = new SqlCeConnection(connection.GetConnectionString()))
        {
            sql.Open();
            foreach (var script in scripts)
            {
                // Scripts are read from a Scripts folder beside the test assembly, each named by
                // the script name plus .sql.
                var text = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts", script + ".sql"));
                // Batches are split on the text GO with empty pieces dropped, and pieces that are
                // only whitespace are skipped below.
                foreach (var statement in text.Split(new[] { "GO" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (statement.Trim().Length > 0)
                    {
                        new SqlCeCommand(statement, sql).ExecuteNonQuery();
                    }
                }
            }
        }

        return connection;
    }

    /// <summary>
    /// The three connections are registered first as named instances, and each repository's
    /// constructor is then pinned to one of them by name.
    /// </summary>
    private IUnityContainer Wire()
    {
        var c = new UnityContainer();
        c.RegisterInstance<ILogService>(new LogService("Daltemex.QuickLink.Tests"));
        // ResolvedParameter picks these instances by their exact names, so the names must match
        // the ones used below.
        c.RegisterInstance<IQuickLinkConnectionString>("AuditLogConnection", AuditLog);
        c.RegisterInstance<IQuickLinkConnectionString>("QuickLinkConnection", Main);
        c.RegisterInstance<IQuickLinkConnectionString>("NotificationsConnection", Notifications);

        Repository<ILayoutRepository, LayoutRepository>(c);
        Repository<IZoneRepository, ZoneRepository>(c);
        Repository<IUserRepository, UserRepository>(c);
        // GroupRepository takes the main connection first, then IUserRepository and the log, so
        // the Repository helper cannot bind it.
        c.RegisterType<IGroupRepository, GroupRepository>(new InjectionConstructor(new ResolvedParameter<IQuickLinkConnectionString>("QuickLinkConnection"), typeof(IUserRepository), typeof(ILogService)));
        Repository<IZonePermissionRepository, ZonePermissionRepository>(c);
        Repository<ILayoutPermissionRepository, LayoutPermissionRepository>(c);
        Repository<IContentRepository, ContentRepository>(c);
        Repository<IPageVisitRepository, PageVisitRepository>(c);
        Repository<IPendingApprovalNotificationRepository, PendingApprovalNotificationRepository>(c);
        Repository<IPendingApprovalRepository, PendingApprovalRepository>(c);
        Repository<IMediaFolderRepository, MediaFolderRepository>(c);
        Repository<IApplicationSettingRepository, ApplicationSettingRepository>(c);
        Repository<ISystemIconSignatureRepository, SystemIconSignatureRepository>(c);
        // The e-mail queue uses the notifications database, with the log service as the first
        // argument.
        c.RegisterType<IEmailRepository, EmailRepository>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("NotificationsConnection")));
        // One audit log writer per container; types registered without a lifetime manager are
        // built anew on each resolve.
        c.RegisterType<IAuditLogWriter, SqlServerCEAuditLog>(new ContainerControlledLifetimeManager(), new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("AuditLogConnection")));

        c.RegisterType<IGroupManager, GroupManager>();
        c.RegisterType<IUserManager, UserManager>();
        c.RegisterType<ILayoutManager, LayoutManager>();
        c.RegisterType<IZoneManager, ZoneManager>();
        c.RegisterType<IContentManager, ContentManager>();
        c.RegisterType<ISmtpManager, EmailManager>();
        c.RegisterType<IPageVisitManager, PageVisitManager>();
        c.RegisterType<IMediaFolderManager, MediaFolderManager>();
        c.RegisterType<IMetadataManager, MetadataManager>();
        c.RegisterType<Daltemex.QuickLink.MimeTypes.IMimeTypeProvider, Daltemex.QuickLink.MimeTypes.MimeTypeProvider>();
        c.RegisterType<IActiveDirectoryQuerier, ActiveDirectoryQuerier>();
        c.RegisterType<IZonePermissionService, ZonePermissionService>();
        c.RegisterType<ILayoutPermissionService, LayoutPermissionService>();

        c.RegisterType<IEmailRecipientFactory, EmailRecipientFactory>();
        c.RegisterType<IEmailNotificationFilter, EmailNotificationFilter>();
        c.RegisterType<IEmailProvider, SmtpEmailProvider>();
        c.RegisterType<IEmailSenderService, EmailSenderService>();
        // One notification manager per container, so every resolve returns the same instance.
        c.RegisterType<INotificationManager, NotificationManager>(new ContainerControlledLifetimeManager());
        c.RegisterType<IEmailSenderTask, EmailSenderTask>();
        c.RegisterType<IEmailTextGenerator, EmailTextGenerator>();
        c.RegisterType<IAuditLogNotifier, AuditLogNotifier>();
        c.RegisterType<IOptionChangeNotifier, OptionChangeNotifier>();
        c.RegisterType<IZoneChangeNotifier, ZoneChangeNotifier>();
        c.RegisterType<IApprovalChangeNotifier, ApprovalChangeNotifier>();
        c.RegisterType<IPermissionChangeNotifier, PermissionChangeNotifier>();
        c.RegisterType<ILayoutChangeNotifier, LayoutChangeNotifier>();
        return c;
    }

    /// <summary>
    /// Binds a repository whose constructor takes the log service and then the main connection.
    /// </summary>
    private static void Repository<TInterface, TRepository>(IUnityContainer c) where TRepository : TInterface
    {
        c.RegisterType<TInterface, TRepository>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("QuickLinkConnection")));
    }
}

/// <summary>A database file named by its full path; the connection string is its key.</summary>
internal sealed class TestConnection : IQuickLinkConnectionString
{
    /// <summary>
    /// Built once, and also returned as ConnectionKey, so each database file has a distinct key.
    /// </summary>
    private readonly string _connectionString;

    public TestConnection(string path)
    {
        Path = path;
        // In SQL Server Compact connection strings Max Database Size is in megabytes, so each file
        // is capped at 128 MB.
        _connectionString = "Data Source=" + path + ";Max Database Size = 128;";
    }

    public string Path { get; private set; }

    public string GetConnectionString()
    {
        return _connectionString;
    }

    public string ConnectionKey
    {
        get { return _connectionString; }
    }
}

/// <summary>The user a request is made for, as the web site describes it.</summary>
internal sealed class TestRequestContext : IRequestContext
{
    public string UserName { get; set; }

    public long UserId { get; set; }

    public string UniqueIdentifier { get; set; }

    public PermissionLevel UserPermissionLevel { get; set; }

    public Uri ActionUri { get; set; }

    /// <summary>
    /// Copies the user's display name, Id and identifier and sets the given level, which is not
    /// read from the user's groups; ActionUri is always the same local address.
    /// </summary>
    public static TestRequestContext For(IUser user, PermissionLevel level)
    {
        return new TestRequestContext
        {
            UserName = user.DisplayName,
            UserId = user.Id,
            UniqueIdentifier = user.UniqueIdentifier,
            UserPermissionLevel = level,
            ActionUri = new Uri("http://127.0.0.1/QuickLink/")
        };
    }
}
