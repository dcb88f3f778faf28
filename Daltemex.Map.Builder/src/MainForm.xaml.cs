/*
 * Hosts docking content as a user control and re-raises dock window closing notifications to
 * subscribers of its public DockWindowClosing event. The custom accessors store handlers in a
 * private event. OnDockWindowClosing forwards the same cancelable arguments object with this
 * control as sender, so a cancel set by a subscriber is visible to whoever raised the original
 * event.
 */
using System.Windows;
using System.Windows.Controls;
using DevComponents.WpfDock;


namespace Daltemex.MapBuilder
{
    /// <summary>
    /// Interaction logic for MainForm.xaml
    /// </summary>
    public partial class MainForm : UserControl
    {
        #region DockContainer
        internal MainForm()
        {
            InitializeComponent();

            // Clearing the focus visual removes the dashed keyboard-focus rectangle WPF would
            // otherwise draw around the whole control.
            FocusVisualStyle = null;
        }

        public event CancelSourceRoutedEventHandler DockWindowClosing
        {
            add
            {
                _DockWindowClosing += value;
            }
            remove
            {
                _DockWindowClosing -= value;
            }
        }

        public DockWindowGroup FloatGroup
        {
            get { return _FloatGroup; }
        }
        #endregion

        #region event handlers
        private void OnDockWindowClosing(object sender, CancelSourceRoutedEventArgs e)
        {
            // Forward to parent container
            CancelSourceRoutedEventHandler dockWindowClosing = _DockWindowClosing;
            if (dockWindowClosing != null)
                dockWindowClosing(this, e);
        }

        private void FloatWindowGroup_AfterDocked(object sender, DockRoutedEventArgs e)
        {
            DockWindowGroup dwg = e.DockControl as DockWindowGroup;
        }
        #endregion
        #region events
        private event CancelSourceRoutedEventHandler _DockWindowClosing;
        #endregion
    }
}
