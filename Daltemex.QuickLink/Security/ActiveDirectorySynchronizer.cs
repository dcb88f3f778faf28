/*
 * Walks every group account from the user repository, asks the directory querier for that group's
 * members, and stores them as GroupUsersCache rows under the account's id. An int flag guarded
 * with Interlocked keeps two runs from overlapping. Errors are logged and rethrown, and the flag
 * is cleared whatever happens.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Security.Interfaces;

namespace Daltemex.QuickLink.Security
{
    /// <summary>
    /// Refreshes the members cached for each directory group added to QuickLink (GroupUsersCache), through
    /// which their members are in QuickLink groups; one run at a time.
    /// </summary>
    public class ActiveDirectorySynchronizer : IActiveDirectorySynchronizer
    {
        private readonly IActiveDirectoryQuerier _activeDirectoryQuerier;
        private readonly IUserRepository _userRepository;
        private readonly ILogService _logService;
        /// <summary>
        /// Holds 0 while idle and 1 while a run is in progress.
        /// </summary>
        private int _running;

        public ActiveDirectorySynchronizer(IActiveDirectoryQuerier activeDirectoryQuerier, IUserRepository userRepository, ILogService logService)
        {
            if (activeDirectoryQuerier == null) throw new ArgumentNullException("activeDirectoryQuerier");
            if (userRepository == null) throw new ArgumentNullException("userRepository");
            if (logService == null) throw new ArgumentNullException("logService");

            _activeDirectoryQuerier = activeDirectoryQuerier;
            _userRepository = userRepository;
            _logService = logService;
        }

        public void SynchronizeNow()
        {
            // Sets the flag to 1 only if it was 0; a second caller sees 1 and throws before the
            // try, so it never clears the running call's flag.
            if (Interlocked.CompareExchange(ref _running, 1, 0) != 0)
            {
                throw new InvalidOperationException("A synchronization is already running.");
            }

            try
            {
                foreach (var account in _userRepository.GetGroupAccounts())
                {
                    // The projection is lazy; ToArray when saving runs it once per group.
                    var members = _activeDirectoryQuerier.GetGroupMembers(account.UniqueIdentifier).Select(m => new GroupUsersCache
                    {
                        Name = m.DisplayName,
                        EmailAddress = m.EmailAddress,
                        UniqueIdentifier = m.UniqueIdentifier
                    });
                    _userRepository.SaveGroupUsersCache(account.Id, members.ToArray());
                }
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod());
                throw;
            }
            finally
            {
                // Cleared after success or failure, so a failed run does not block later ones.
                Interlocked.Exchange(ref _running, 0);
            }
        }
    }
}
