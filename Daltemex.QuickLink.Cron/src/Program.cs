/*
 * Console entry point that wires up the application's services by hand and starts a directory
 * synchronization through ActiveDirectorySynchronizationTool. Main must call Bootstrap before
 * SynchronizeActiveDirectory, because the tool's constructor throws on the user manager that
 * Bootstrap stores in a static field if it is still null. On success the program waits for a key
 * press and exits with code 0. Any exception is printed, followed by a five-second pause and exit
 * code 1.
 */
using System;
using System.Threading;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.ConnectionStrings;
using Daltemex.QuickLink.DataAccess;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.Logging;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Security;
using Daltemex.QuickLink.Security.Interfaces;

namespace Daltemex.QuickLink.Cron
{
    class Program
    {
        /// <summary>
        /// These statics are filled once by Bootstrap and read by SynchronizeActiveDirectory.
        /// </summary>
        private static ILogService _LogService;
        private static IAuditLogWriter _AuditLog;
        private static IQuickLinkConnectionString _QuickLinkConnection;

        private static IUserRepository _UserRepository;
        private static IGroupRepository _GroupRepository;
        private static IActiveDirectoryQuerier _ActiveDirectoryQuerier;
        private static IUserManager _UserManager;
        private static IPageVisitManager _PageVisitManager;
        private static IPageVisitRepository _PageVisitRepository;

        static void Main(string[] args)
        {
            try
            {
                Bootstrap();
                SynchronizeActiveDirectory();
                Console.ReadKey();
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine("Exiting in 5 seconds...");
                using(var mre = new ManualResetEventSlim())
                {
                    // The event is never set, so this is a plain five-second delay that leaves the
                    // error message on screen before the process ends.
                    mre.Wait(TimeSpan.FromSeconds(5));
                }
                Console.WriteLine("Exiting");
                Environment.Exit(1);
            }            
        }

        /// <summary>
        /// The order is required: the repositories take the log service and connection string, the
        /// page visit manager takes its repository, and the user manager needs the querier, both
        /// repositories and the page visit manager.
        /// </summary>
        private static void Bootstrap()
        {
            _LogService = new LogService("Daltemex.QuickLink.Cron");
            _AuditLog = new ConsoleAuditLog();
            _QuickLinkConnection = new ConsoleConnectionString();

            _UserRepository = new UserRepository(_LogService, _QuickLinkConnection);
            _GroupRepository = new GroupRepository(_QuickLinkConnection, _UserRepository, _LogService);
            _ActiveDirectoryQuerier = new ActiveDirectoryQuerier(_LogService);
            _PageVisitRepository = new PageVisitRepository(_LogService, _QuickLinkConnection);

            _PageVisitManager = new PageVisitManager(_LogService, _AuditLog, _PageVisitRepository);

            _UserManager = new UserManager(_ActiveDirectoryQuerier, _GroupRepository, _UserRepository, _LogService, _AuditLog, _PageVisitManager);
        }

        private static void SynchronizeActiveDirectory()
        {
            var adTool = new ActiveDirectorySynchronizationTool(_UserManager, _ActiveDirectoryQuerier, _LogService);
            adTool.StartSynchronization();
        }       
    }
}
