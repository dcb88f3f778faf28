// Stand-in for the DevComponents library DevComponents.WpfDock (not served by any registry), written from
// the callers in this suite: a panel of a dock site that lays out its window groups one after the other.
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WpfDock
{
    /// <summary>
    /// Stacks its <see cref="DockWindowGroup"/>s; a group that joins the panel is docked, so
    /// <see cref="DockSite.AfterDockedEvent"/> is raised from it.
    /// </summary>
    public class SplitPanel : StackPanel
    {
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            var group = visualAdded as DockWindowGroup;
            if (group != null)
                group.RaiseEvent(new DockRoutedEventArgs(DockSite.AfterDockedEvent, group, group));
        }
    }
}
