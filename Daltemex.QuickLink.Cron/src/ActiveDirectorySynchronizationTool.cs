/*
 * Holds the user manager, directory querier and log service that a directory synchronization run
 * needs, and rejects a null for any of them at construction. StartSynchronization writes the
 * message of any exception raised in its body to the console, then passes that exception on to its
 * caller. A separate handler announces completion, pauses five seconds and ends the process with
 * exit code 0.
 */
using System;
using System.Threading;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Security.Interfaces;

namespace Daltemex.QuickLink.Cron
{
    public class ActiveDirectorySynchronizationTool
    {
        private readonly ILogService _LogService;
        private readonly IActiveDirectoryQuerier _ActiveDirectoryQuerier;
        private readonly IUserManager _UserManager;

        public ActiveDirectorySynchronizationTool(IUserManager userManager, IActiveDirectoryQuerier activeDirectoryQuerier, ILogService logService)
        {
            // Every dependency is checked before any field is assigned, and the exception carries
            // the offending parameter's name.
            if (userManager == null)
            {
                throw new ArgumentNullException("userManager");
            }

            if (activeDirectoryQuerier == null)
            {
                throw new ArgumentNullException("activeDirectoryQuerier");
            }

            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            this._LogService = logService;
            this._ActiveDirectoryQuerier = activeDirectoryQuerier;
            this._UserManager = userManager;
        }
        public void StartSynchronization()
        {
            try
            {
                throw new NotImplementedException("We changed how the active directory syncrhonzier works and this console application is never being used so theoretically no one should ever see this message.");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // The bare throw keeps the original stack trace, so the caller still sees the same
                // exception after it has been printed here.
                throw;
            }
        }

        void adSync_SynchronizationComplete(object sender, EventArgs e)
        {
            Console.WriteLine("Synchronization finished.");
            Console.WriteLine("Exiting in 5 seconds...");
            // Nothing sets this event, so Wait simply blocks for the full five-second timeout.
            using (var mre = new ManualResetEventSlim())
            {
                mre.Wait(TimeSpan.FromSeconds(5));
            }
            Console.WriteLine("Exiting");
            Environment.Exit(0);
        }
    }
}
