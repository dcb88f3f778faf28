using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LogicNP.FileViewControl;
using DevComponents.WpfDock;

namespace Daltemex.Controls
{
    /// <summary>
    /// The modules' and dialogs' tab strip: dock windows shown as tabs of one group (TabWindowGroup), with a view
    /// button (file views) beside them. Placed in XAML, or created over a DockSite, into which it docks itself;
    /// with an owner, the owner's tab commands (TabCommands) act on it. MoxieTabActivatedEvent tells which dock
    /// window was activated (the sender).
    /// </summary>
    public partial class MoxieTabControl : ContentControl
    {
        private readonly Button _viewButton;
        private ViewStyles _fileView = ViewStyles.Report;

        public MoxieTabControl()
        {
            TabWindowGroup = new DockWindowGroup();
            TabWindowGroup.AddHandler(DockWindow.ActivatedEvent, new RoutedEventHandler(DockWindow_Activated));

            _viewButton = new Button { Content = "\u2261", MinWidth = 24, Visibility = Visibility.Collapsed };
            _viewButton.Click += ViewButton_Click;
            DockPanel.SetDock(_viewButton, Dock.Top);
            _viewButton.HorizontalAlignment = HorizontalAlignment.Right;

            var panel = new DockPanel();
            panel.Children.Add(_viewButton);
            panel.Children.Add(TabWindowGroup);
            Content = panel;
        }

        public MoxieTabControl(DockSite dockSite)
            : this(dockSite, null)
        {
        }

        public MoxieTabControl(DockSite dockSite, FrameworkElement owner)
            : this()
        {
            if (dockSite != null)
            {
                dockSite.Children.Add(this);
            }
            if (owner != null)
            {
                owner.CommandBindings.Add(new CommandBinding(TabCommands.TabLeft, (s, e) => MoveSelection(-1)));
                owner.CommandBindings.Add(new CommandBinding(TabCommands.TabRight, (s, e) => MoveSelection(1)));
                owner.CommandBindings.Add(new CommandBinding(TabCommands.TabClose, (s, e) => CloseTabs(SelectedDockWindow, false)));
                owner.CommandBindings.Add(new CommandBinding(TabCommands.TabCloseToRight, (s, e) => CloseTabs(SelectedDockWindow, true)));
                owner.CommandBindings.Add(new CommandBinding(TabCommands.TabCloseAll, (s, e) => CloseTabs(null, true)));
                owner.CommandBindings.Add(new CommandBinding(TabCommands.TabNew, (s, e) => OnNewTabClicked?.Invoke(this, EventArgs.Empty)));
            }
        }

        /// <summary>Raised with the activated dock window as the sender.</summary>
        public event RoutedEventHandler MoxieTabActivatedEvent;

        /// <summary>Raised when a new tab is asked for (TabCommands.TabNew).</summary>
        public event EventHandler OnNewTabClicked;

        /// <summary>Raised when the view button changed FileView.</summary>
        public event EventHandler OnViewChangeClicked;

        public DockWindowGroup TabWindowGroup { get; private set; }

        public ItemCollection Items
        {
            get { return TabWindowGroup.Items; }
        }

        public DockWindow SelectedDockWindow
        {
            get { return TabWindowGroup.SelectedItem as DockWindow; }
        }

        /// <summary>The number of tabs that are not hidden.</summary>
        public int VisibleTabs
        {
            get { return Items.OfType<DockWindow>().Count(dw => dw.Visibility == Visibility.Visible); }
        }

        /// <summary>The view of the file lists that the view button switches (report or thumbnails).</summary>
        public ViewStyles FileView
        {
            get { return _fileView; }
            set { _fileView = value; }
        }

        public DockWindow NewMoxieDockWindow()
        {
            return new DockWindow();
        }

        /// <summary>Adds the tab at the end (append) or at the front, and selects it when asked.</summary>
        public void AddMoxieTab(DockWindow dockWindow, bool append, bool select)
        {
            if (append)
            {
                Items.Add(dockWindow);
            }
            else
            {
                Items.Insert(0, dockWindow);
            }
            if (select)
            {
                SelectMoxieTab(dockWindow);
            }
        }

        public void AddMoxieTab(DockWindow dockWindow, string name, string description)
        {
            AddMoxieTab(dockWindow, name, description, true);
        }

        /// <summary>Names the tab and adds it at the end, selecting it when asked.</summary>
        public void AddMoxieTab(DockWindow dockWindow, string name, string description, bool select)
        {
            SetMoxieTabName(dockWindow, name, description);
            AddMoxieTab(dockWindow, true, select);
        }

        /// <summary>The tab's header is its name; the description (a path, for a file) is its tooltip.</summary>
        public void SetMoxieTabName(DockWindow dockWindow, string name, string description)
        {
            var oldName = dockWindow.Header as string;
            var oldDescription = dockWindow.Description;
            dockWindow.Header = name;
            dockWindow.Description = description;
            dockWindow.ToolTip = string.IsNullOrEmpty(description) ? name : description;
            if (Items.Contains(dockWindow))
            {
                OnTabRenamed(dockWindow, oldName, oldDescription);
            }
        }

        public void SelectMoxieTab(DockWindow dockWindow)
        {
            TabWindowGroup.SelectedItem = dockWindow;
        }

        public void EnableImageViewButton()
        {
            _viewButton.Visibility = Visibility.Visible;
        }

        public void DisableImageViewButton()
        {
            _viewButton.Visibility = Visibility.Collapsed;
        }

        public static void SetIsWindowClosable(DockWindow dockWindow, bool closable)
        {
            dockWindow.CanClose = closable;
        }

        /// <summary>Asks whether to save the changes of the named tab before it closes (Yes, No or Cancel).</summary>
        public static System.Windows.Forms.DialogResult SaveTabPrompt(string name)
        {
            return System.Windows.Forms.MessageBox.Show(string.Format(Properties.Resources.SaveChangesTo0, name),
                string.Empty, System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
        }

        private void DockWindow_Activated(object sender, RoutedEventArgs e)
        {
            var dockWindow = e.OriginalSource as DockWindow;
            if (dockWindow != null && MoxieTabActivatedEvent != null)
            {
                MoxieTabActivatedEvent(dockWindow, e);
            }
        }

        private void ViewButton_Click(object sender, RoutedEventArgs e)
        {
            FileView = FileView == ViewStyles.Thumbnails ? ViewStyles.Report : ViewStyles.Thumbnails;
            OnViewChangeClicked?.Invoke(this, EventArgs.Empty);
        }

        private void MoveSelection(int step)
        {
            int count = Items.Count;
            if (count > 0)
            {
                TabWindowGroup.SelectedIndex = (TabWindowGroup.SelectedIndex + step + count) % count;
            }
        }

        /// <summary>Closes the tab (and those to its right), or every tab when none is given.</summary>
        private void CloseTabs(DockWindow from, bool toTheRight)
        {
            int start = from == null ? 0 : Items.IndexOf(from);
            if (start < 0)
            {
                return;
            }
            var windows = Items.OfType<DockWindow>().Skip(start).Take(toTheRight ? int.MaxValue : 1).ToList();
            foreach (var dockWindow in windows.Where(dw => dw.CanClose))
            {
                dockWindow.Close();
            }
        }
    }
}
