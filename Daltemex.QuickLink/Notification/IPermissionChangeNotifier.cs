/*
 * Contract for building a permission-change email from the current and changed zone.
 */
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.Notification
{
    public interface IPermissionChangeNotifier
    {
        bool BuildEmail(IRequestContext context, Zone currentZone, Zone changedZone);
    }
}
