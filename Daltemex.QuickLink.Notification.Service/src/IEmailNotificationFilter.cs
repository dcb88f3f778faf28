using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.Notification.Service
{
    /// <summary>
    /// Keeps the recipients who want a kind of notice.
    /// </summary>
    public interface IEmailNotificationFilter
    {
        void FilterEmailRecipientsByNotificationType(NotificationType notificationType, ref IEnumerable<IEmailRecipient> emailRecipients);

        bool WantsNotification(string uniqueIdentifier, NotificationType notificationType);
    }
}
