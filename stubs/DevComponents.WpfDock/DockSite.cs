// Stand-in for the DevComponents library DevComponents.WpfDock (not served by any registry), written from
// the callers in this suite: the docking site that holds split panels of window groups beside its content.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

namespace DevComponents.WpfDock
{
    /// <summary>
    /// Docks its split panels at their <see cref="GetDock"/> side and fills the rest with its last child.
    /// It keeps the window that was activated last, and saves and restores which named windows sit in which
    /// group (<see cref="Layout"/>).
    /// </summary>
    public class DockSite : DockPanel
    {
        public static readonly RoutedEvent AfterDockedEvent = EventManager.RegisterRoutedEvent("AfterDocked", RoutingStrategy.Bubble, typeof(DockRoutedEventHandler), typeof(DockSite));

        public static new readonly DependencyProperty DockProperty = DockPanel.DockProperty;

        private readonly ObservableCollection<SplitPanel> _splitPanels = new ObservableCollection<SplitPanel>();
        private DockWindow _activeDockWindow;

        public DockSite()
        {
            _splitPanels.CollectionChanged += SplitPanels_CollectionChanged;
            AddHandler(DockWindow.ActivatedEvent, new RoutedEventHandler((s, e) => _activeDockWindow = e.OriginalSource as DockWindow ?? _activeDockWindow), true);
            AddHandler(DockWindow.ClosedEvent, new RoutedEventHandler((s, e) =>
            {
                if (e.OriginalSource == _activeDockWindow)
                    _activeDockWindow = null;
            }), true);
        }

        public static new Dock GetDock(UIElement element)
        {
            return DockPanel.GetDock(element);
        }

        public static new void SetDock(UIElement element, Dock dock)
        {
            DockPanel.SetDock(element, dock);
        }

        public event DockRoutedEventHandler AfterDocked
        {
            add { AddHandler(AfterDockedEvent, value); }
            remove { RemoveHandler(AfterDockedEvent, value); }
        }

        /// <summary>The split panels docked at the sides; they are placed before the site's content.</summary>
        public ObservableCollection<SplitPanel> SplitPanels
        {
            get { return _splitPanels; }
        }

        /// <summary>The dock window that was activated last and is still open, or null.</summary>
        public DockWindow ActiveDockWindow
        {
            get { return _activeDockWindow; }
        }

        /// <summary>
        /// The layout as XML: each window group of the site in order with the names of its windows. Setting it
        /// moves each named window into the group at the same position and selects the window that was selected.
        /// </summary>
        public string Layout
        {
            get
            {
                var layout = new XElement("Layout",
                    Groups().Select(g => new XElement("Group",
                        g.Items.OfType<DockWindow>().Select(w => new XElement("Window",
                            new XAttribute("Name", w.Name ?? string.Empty),
                            new XAttribute("Selected", w.IsSelected))))));
                return layout.ToString(SaveOptions.DisableFormatting);
            }
            set
            {
                var groups = Groups().ToList();
                var windows = groups.SelectMany(g => g.Items.OfType<DockWindow>()).Where(w => !string.IsNullOrEmpty(w.Name)).ToList();
                var groupIndex = 0;
                foreach (var groupElement in XElement.Parse(value).Elements("Group"))
                {
                    if (groupIndex >= groups.Count)
                        break;
                    var group = groups[groupIndex++];
                    foreach (var windowElement in groupElement.Elements("Window"))
                    {
                        var window = windows.FirstOrDefault(w => w.Name == (string)windowElement.Attribute("Name"));
                        if (window == null)
                            continue;
                        var owner = ItemsControl.ItemsControlFromItemContainer(window);
                        if (owner != group)
                        {
                            if (owner != null)
                                owner.Items.Remove(window);
                            group.Items.Add(window);
                        }
                        if ((bool)windowElement.Attribute("Selected"))
                            window.IsSelected = true;
                    }
                }
            }
        }

        private System.Collections.Generic.IEnumerable<DockWindowGroup> Groups()
        {
            var pending = new System.Collections.Generic.Queue<DependencyObject>();
            pending.Enqueue(this);
            while (pending.Count > 0)
            {
                foreach (var child in LogicalTreeHelper.GetChildren(pending.Dequeue()).OfType<DependencyObject>())
                {
                    var group = child as DockWindowGroup;
                    if (group != null)
                        yield return group;
                    else
                        pending.Enqueue(child);
                }
            }
        }

        private void SplitPanels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (SplitPanel panel in e.OldItems)
                    Children.Remove(panel);
            }
            if (e.NewItems != null)
            {
                var index = e.NewStartingIndex;
                foreach (SplitPanel panel in e.NewItems)
                    Children.Insert(index++, panel);
            }
        }
    }
}
