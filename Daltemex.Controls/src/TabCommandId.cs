/*
 * Tab command ids; TabLeft is zero and the rest count up by one.
 */
using System.Windows;

namespace Daltemex.Controls
{
    public enum TabCommandId
    {
        TabLeft = 0,
        TabRight,
        TabWindow,
        TabClose,
        TabCloseAll,
        TabCloseToRight,
        TabNew
    }
}
