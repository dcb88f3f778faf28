/*
 * Contract for building an email about an action on a zone, including its layout and zone object.
 */
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.Notification
{
    public interface IZoneChangeNotifier
    {
        bool BuildEmail(IRequestContext context, long zoneId, string zoneName, long layoutId, string layoutName, ActionPerformed actionPerformed, Zone zone );
    }
}
