/*
 * Contract for a notification task that has a type and string-keyed parameters and runs
 * asynchronously, returning a boolean result.
 */
using Daltemex.QuickLink.DataObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Daltemex.QuickLink.Notification.Interfaces
{
    public interface INotificationTask
    {
        Dictionary<string, object> Parameters { get; }

        NotificationType NotificationType { get; }
        Task<bool> PerformTaskAsync();
    }
}
