// Stand-in for the Syncfusion tree view's sort event arguments (Syncfusion.Windows.Tools.Controls) as part 065's
// handler of an item sort names them: the sort can be cancelled. Written from that caller.
using System.ComponentModel;

namespace Syncfusion.Windows.Tools.Controls
{
    public class SortModeChangeEventArgs : CancelEventArgs
    {
    }
}
