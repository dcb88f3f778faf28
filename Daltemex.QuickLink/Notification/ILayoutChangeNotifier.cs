/*
 * Contract for building an email about an action performed on a layout.
 */
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.Notification
{
    public interface ILayoutChangeNotifier
    {
        bool BuildEmail(IRequestContext context, long layoutId, string layoutName, ActionPerformed actionPerformed);
    }
}
