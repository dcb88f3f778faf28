// Stand-in for the DevComponents library DevComponents.WpfDock (not served by any registry), written from
// the callers in this suite: a group of dock windows shown as tabs.
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WpfDock
{
    /// <summary>Holds <see cref="DockWindow"/>s as its tab items; the selected one is the active window.</summary>
    public class DockWindowGroup : TabControl
    {
        /// <summary>True while the group is not placed inside a <see cref="DockSite"/>.</summary>
        public bool IsFloating
        {
            get
            {
                for (DependencyObject parent = LogicalTreeHelper.GetParent(this); parent != null; parent = LogicalTreeHelper.GetParent(parent))
                {
                    if (parent is DockSite)
                        return false;
                }
                return true;
            }
        }
    }
}
