// Stand-in for enums of the Syncfusion WPF tools (Syncfusion.Windows.Tools) that part 065 sets on its
// tree view: sort direction, visual style and expand animation. Written from those callers.
namespace Syncfusion.Windows.Tools
{
    public enum SortDirection
    {
        None
    }

    public enum TreeViewAdvVisualStyle
    {
        Classic
    }

    public enum AnimationType
    {
        None
    }
}
