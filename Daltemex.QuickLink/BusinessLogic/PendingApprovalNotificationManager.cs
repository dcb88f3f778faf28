/*
 * Looks up a user by numeric id and passes that user's unique identifier to the notification
 * repository, either to read the user's rejected notifications or to mark them dismissed. Both
 * methods query the user repository first. An id with no stored user gives an empty array on read
 * and does nothing on dismiss.
 */
using System;
using System.Collections.Generic;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// The rejected changes of a user, found by the account the changes were made under.
    /// </summary>
    public class PendingApprovalNotificationManager : IPendingApprovalNotificationManager
    {
        private readonly IPendingApprovalNotificationRepository _pendingApprovalNotificationRepository;
        private readonly IUserRepository _userRepository;

        public PendingApprovalNotificationManager(IPendingApprovalNotificationRepository pendingApprovalNotificationRepository, IUserRepository userRepository)
        {
            if (pendingApprovalNotificationRepository == null) throw new ArgumentNullException("pendingApprovalNotificationRepository");
            if (userRepository == null) throw new ArgumentNullException("userRepository");

            _pendingApprovalNotificationRepository = pendingApprovalNotificationRepository;
            _userRepository = userRepository;
        }

        public IEnumerable<PendingApprovalNotification> GetRejectedPendingApprovalNotificationByUserId(long userId)
        {
            // The repository keys notifications by the account's unique identifier, not by the
            // numeric id, so the user has to be loaded first.
            var user = _userRepository.GetUserById(userId);
            // An unknown user gives an empty array rather than null, so callers can enumerate the
            // result without a check.
            return user == null ? new PendingApprovalNotification[0] : _pendingApprovalNotificationRepository.GetRejectedPendingApprovalNotifications(user.UniqueIdentifier);
        }

        public void UpdateUserNotificationDismissedByUserId(long userId)
        {
            var user = _userRepository.GetUserById(userId);
            // An unknown id is ignored, and nothing is written.
            if (user != null)
            {
                _pendingApprovalNotificationRepository.UpdateUserNotificationDismissed(user.UniqueIdentifier);
            }
        }
    }
}
