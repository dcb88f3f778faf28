/*
 * Builds the Unity dependency-injection container for the MVC web site and installs it as MVC's
 * dependency resolver. Initialise creates a container, fills it through RegisterTypes and hands it
 * to DependencyResolver, so later resolves of controllers and services go through these
 * registrations. RegisterTypes maps each interface to its implementation: most are transient, a
 * few are container-wide singletons, and the database-backed repositories are wired to one of
 * three named connection strings through explicit constructor arguments.
 */
using System.Web.Mvc;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Unity.Mvc4;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.AuditLog.SqlServerCE;
using Daltemex.QuickLink.BusinessLogic;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.ConnectionStrings;
using Daltemex.QuickLink.DataAccess;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataPipe;
using Daltemex.QuickLink.Logging;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.MimeTypes;
using Daltemex.QuickLink.Notification;
using Daltemex.QuickLink.Notification.Service;
using Daltemex.QuickLink.Permission;
using Daltemex.QuickLink.Permission.Interfaces;
using Daltemex.QuickLink.Permission.SqlServerCE;
using Daltemex.QuickLink.Rss;
using Daltemex.QuickLink.Security.Interfaces;
using Daltemex.QuickLink.Thumbnail;
using Daltemex.QuickLink.Thumbnail.Generator;
using Daltemex.QuickLink.Thumbnail.SqlServerCE;
using Daltemex.QuickLink.WebSite.Controllers;
using Daltemex.QuickLink.WebSite.Areas.Auditing.Controllers;
using Daltemex.QuickLink.WebSite.Areas.ManageUsers.Controllers;
using Daltemex.QuickLink.WebSite.Areas.DefineMessages.Controllers;
using Daltemex.QuickLink.WebSite.Areas.Options.Controllers;
using Daltemex.QuickLink.WebSite.Areas.EditMessages.Controllers;
using Daltemex.QuickLink.WebSite.Areas.ApproveMessages.Controllers;
using Daltemex.QuickLink.Notification.Interfaces;
using Daltemex.QuickLink.Rss.Interfaces;
using Daltemex.QuickLink.Security;
using Daltemex.QuickLink.Thumbnail.Interfaces;
using Daltemex.QuickLink.WebSite.Interfaces;
using Daltemex.QuickLink.WebSite.Services;
using Daltemex.QuickLink.DataPipe.Interfaces;
using System.Data.SqlServerCe;

namespace Daltemex.QuickLink.WebSite 
{
    /// <summary>
    /// Holds no state of its own; everything it configures lives in the container that Initialise
    /// returns.
    /// </summary>
    public static class Bootstrapper
    {
        /// <summary>
        /// Meant to run once at startup, before any controller is resolved. A second call builds a
        /// fresh container and replaces the global resolver, so singletons held by the earlier
        /// container are no longer the ones MVC uses.
        /// </summary>
        public static IUnityContainer Initialise()
        {
            var container = BuildUnityContainer();
            // UnityDependencyResolver adapts the container to MVC's IDependencyResolver.
            // Registration is already finished at this point, so the resolver never exposes a
            // half-filled container.
            DependencyResolver.SetResolver(new UnityDependencyResolver(container));
            return container;
        }

        private static IUnityContainer BuildUnityContainer()
        {
            var container = new UnityContainer();
            RegisterTypes(container);
            return container;
        }

        /// <summary>
        /// Public, so the same registrations can be applied to a container created elsewhere.
        /// Unless a lifetime manager is passed, each registration is transient and every resolve
        /// builds a new instance. A later registration for the same interface and name replaces an
        /// earlier one, so the names below must stay distinct.
        /// </summary>
        public static void RegisterTypes(IUnityContainer container)
        {
            // InjectionConstructor with a single string argument makes Unity use the LogService
            // constructor that takes one string, rather than the constructor with the most
            // parameters that Unity would otherwise choose.
            container.RegisterType<ILogService, LogService>(
                new InjectionConstructor("Daltemex.QuickLink.WebSite") // The string is the name of the service that is hosting the instance
            );
            // All three connection types are registered only under names, with no default
            // registration. Anything that needs a connection must therefore ask for it by name
            // through ResolvedParameter, as the repositories below do.
            container.RegisterType<IQuickLinkConnectionString, QuickLinkAuditLogConnection>("AuditLogConnection");
            container.RegisterType<IQuickLinkConnectionString, QuickLinkConnectionString>("QuickLinkConnection");
            container.RegisterType<IQuickLinkConnectionString, QuickLinkNotificationsConnection>("NotificationsConnection");

            container.RegisterType<IMimeTypeProvider, MimeTypeProvider>();
            
            // In each repository registration, typeof(ILogService) tells Unity to resolve that
            // parameter from the container, and ResolvedParameter selects the named connection.
            // The argument list must match the constructor's parameter order and types exactly, or
            // resolving the repository fails.
            container.RegisterType<ILayoutRepository, LayoutRepository>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("QuickLinkConnection")));
            container.RegisterType<IZoneRepository, ZoneRepository>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("QuickLinkConnection")));
            container.RegisterType<IUserRepository, UserRepository>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("QuickLinkConnection")));
            // GroupRepository takes its arguments in a different order from the other
            // repositories: the connection comes first, then IUserRepository, which Unity builds
            // from its registration just above, and then ILogService.
            container.RegisterType<IGroupRepository, GroupRepository>(new InjectionConstructor(new ResolvedParameter<IQuickLinkConnectionString>("QuickLinkConnection"), typeof(IUserRepository), typeof(ILogService)));
            container.RegisterType<IZonePermissionRepository, ZonePermissionRepository>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("QuickLinkConnection")));
            container.RegisterType<ILayoutPermissionRepository, LayoutPermissionRepository>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("QuickLinkConnection")));
            container.RegisterType<IContentRepository, ContentRepository>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("QuickLinkConnection")));
            container.RegisterType<IDataPipeRepository, DataPipeRepository>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("QuickLinkConnection")));
            container.RegisterType<IPendingApprovalRepository, PendingApprovalRepository>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("QuickLinkConnection")));
            container.RegisterType<IPageVisitRepository, PageVisitRepository>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("QuickLinkConnection")));
            container.RegisterType<IPendingApprovalNotificationRepository, PendingApprovalNotificationRepository>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("QuickLinkConnection")));
            container.RegisterType<IApplicationSettingRepository, ApplicationSettingRepository>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("QuickLinkConnection")));
            // EmailRepository is the only repository on the NotificationsConnection store; every
            // other repository here uses QuickLinkConnection.
            container.RegisterType<IEmailRepository, EmailRepository>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("NotificationsConnection")));
            container.RegisterType<IMediaFolderRepository, MediaFolderRepository>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("QuickLinkConnection")));
            container.RegisterType<ISystemIconSignatureRepository, SystemIconSignatureRepository>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("QuickLinkConnection")));
            
            container.RegisterType<IAuditLogNotifier, AuditLogNotifier>();
            // SqlServerCEAuditLog is registered separately for each of the three audit interfaces.
            // The querier and cleaner are transient, while the writer is a container-wide
            // singleton, so every IAuditLogWriter resolve shares one instance, distinct from any
            // querier or cleaner instance.
            container.RegisterType<IAuditLogQuerier, SqlServerCEAuditLog>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("AuditLogConnection")));
            container.RegisterType<IAuditLogCleaner, SqlServerCEAuditLog>(new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("AuditLogConnection")));
            container.RegisterType<IAuditLogWriter, SqlServerCEAuditLog>(new ContainerControlledLifetimeManager(), new InjectionConstructor(typeof(ILogService), new ResolvedParameter<IQuickLinkConnectionString>("AuditLogConnection")));
            
            // The managers have no InjectionConstructor, so Unity picks their constructors itself
            // and resolves each parameter from the registrations in this method.
            container.RegisterType<IGroupManager, GroupManager>();
            container.RegisterType<IUserManager, UserManager>();
            container.RegisterType<ILayoutManager, LayoutManager>();
            container.RegisterType<IZoneManager, ZoneManager>();
            container.RegisterType<IContentManager, ContentManager>();
            container.RegisterType<ISmtpManager, EmailManager>();
            container.RegisterType<IDataPipeManager, DataPipeManager>();
            container.RegisterType<IPendingApprovalManager, PendingApprovalManager>();
            container.RegisterType<IPageVisitManager, PageVisitManager>();
            container.RegisterType<IPendingApprovalNotificationManager, PendingApprovalNotificationManager>();
            container.RegisterType<IRssFeedManager, RssFeedManager>();
            container.RegisterType<IMediaFolderManager, MediaFolderManager>();
            container.RegisterType<IBrandingManager, BrandingManager>();
            container.RegisterType<IMetadataManager, MetadataManager>();
            container.RegisterType<ILibraryManager, LibraryManager>();

            container.RegisterType<IActiveDirectoryQuerier, ActiveDirectoryQuerier>();
            // ContainerControlledLifetimeManager keeps one synchronizer for the lifetime of the
            // container. Any state it holds therefore outlives individual requests, unlike the
            // transient querier registered above it.
            container.RegisterType<IActiveDirectorySynchronizer, ActiveDirectorySynchronizer>(new ContainerControlledLifetimeManager());
            
            container.RegisterType<IFormsAuthenticationService, FormsAuthenticationService>();
            container.RegisterType<IZonePermissionService, ZonePermissionService>();
            container.RegisterType<ILayoutPermissionService, LayoutPermissionService>();
            
            container.RegisterType<IEmailRecipientFactory, EmailRecipientFactory>();
            container.RegisterType<IEmailNotificationFilter, EmailNotificationFilter>();
            container.RegisterType<IEmailProvider, SmtpEmailProvider>();
            container.RegisterType<IEmailSenderService, EmailSenderService>();
            // The notification manager is likewise a single container-wide instance, while the
            // sender service, provider, task and notifiers around it are built anew on each
            // resolve.
            container.RegisterType<INotificationManager, NotificationManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<IEmailSenderTask, EmailSenderTask>();
            container.RegisterType<IEmailTextGenerator, EmailTextGenerator>();
            container.RegisterType<IOptionChangeNotifier, OptionChangeNotifier>();
            container.RegisterType<IZoneChangeNotifier, ZoneChangeNotifier>();
            container.RegisterType<IApprovalChangeNotifier, ApprovalChangeNotifier>();
            container.RegisterType<IPermissionChangeNotifier, PermissionChangeNotifier>();
            container.RegisterType<ILayoutChangeNotifier, LayoutChangeNotifier>();

            container.RegisterType<IRssFeedService, RssFeedService>();
            container.RegisterType<IFeedPublishDateTime, FeedPublishDateTime>();
           
            container.RegisterType<IDataPipeClient, DataPipeClient>();
            container.RegisterType<IDataPipeService, DataPipeService>();
            // DataPipeService reads the stored data pipe settings through a Func<DataPipeConfig>, which the
            // container answers with this factory each time the pipe is opened.
            container.RegisterFactory<DataObjects.DataPipeConfig>(c => c.Resolve<IDataPipeManager>().GetDataPipeConfig());

            container.RegisterType<IThumbnailFileService, ThumbnailFileService>();
            container.RegisterType<IFileNameProvider, ThumbnailNameProvider>();
            container.RegisterType<ISystemIconService, SystemIconService>();
            container.RegisterType<IThumbnailManager, ThumbnailManager>();
            container.RegisterType<IThumbnailTask, ThumbnailTask>();
            // Two fetchers share IThumbnailFetcher under the names FileFetcher and ImageFetcher.
            // Because there is no default registration, consumers must request one of them by
            // name.
            container.RegisterType<IThumbnailFetcher, FileFetcher>("FileFetcher");
            container.RegisterType<IThumbnailFetcher, ImageFetcher>("ImageFetcher");

            // Controllers are registered as IController under distinct names. Reusing a name here
            // would silently replace the earlier controller registration.
            container.RegisterType<IController, Controllers.HomeController>("Home");
            container.RegisterType<IController, HomePageItemsController>("HomePageItems");
            container.RegisterType<IController, AccountController>("Account");
            container.RegisterType<IController, ErrorController>("Error");
            container.RegisterType<IController, ThumbnailController>("Thumbnail");

            // The area controllers follow the same scheme. In several cases the registration name
            // differs from the class name, such as GroupsController under ManageGroups and
            // LayoutsController under EditMessages.
            container.RegisterType<IController, GroupsController>("ManageGroups");
            container.RegisterType<IController, AuditLogController>("AuditLog");
            container.RegisterType<IController, LayoutController>("DefineLayout");
            container.RegisterType<IController, ZoneController>("DefineZone");
            container.RegisterType<IController, AppSettingController>("AppSetting");
            container.RegisterType<IController, LayoutsController>("EditMessages");
            container.RegisterType<IController, ZonesController>("Zones");
            container.RegisterType<IController, ContentController>("Content");
            container.RegisterType<IController, MessagesController>("Messages");
        }
    }

}
