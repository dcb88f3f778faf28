/*
 * Contract for building an approval-change email from a pending approval notification id.
 */
namespace Daltemex.QuickLink.Notification
{
    public interface IApprovalChangeNotifier
    {
        bool BuildEmail(IRequestContext context, long pendingApprovalNotificationId);
    }
}
