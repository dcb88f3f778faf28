/*
 * Hosts the client-records grid and passes its current selection to one callback supplied from
 * outside, so the caller never handles grid events itself. The callback receives the grid's live
 * SelectedItems list on every selection change. Closing the window detaches the handlers and drops
 * the callback.
 */
namespace DPServerAuthConfig
{
    using System;
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private Action<IList> _selectionChangedAction;

        public MainWindow()
        {
            InitializeComponent();
            _clientRecordsGrid.SelectionChanged += _clientRecordsGrid_SelectionChanged;
            Closed += MainWindow_Closed;
        }

        /// <summary>
        /// Passing null stops forwarding. A non-null action is called at once, so it starts with
        /// the current selection instead of waiting for the next change.
        /// </summary>
        public void SetSelectionChangeAction(Action<IList> selectionChangedAction)
        {
            _selectionChangedAction = selectionChangedAction;
            if (_selectionChangedAction != null)
            {
                _selectionChangedAction(_clientRecordsGrid.SelectedItems);
            }
        }

        private void _clientRecordsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_selectionChangedAction != null)
            {
                _selectionChangedAction(_clientRecordsGrid.SelectedItems);
            }
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            _clientRecordsGrid.SelectionChanged -= _clientRecordsGrid_SelectionChanged;
            Closed -= MainWindow_Closed;
            _selectionChangedAction = null;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Ends the whole application, not just this window.
            Application.Current.Shutdown();
        }
    }
}
