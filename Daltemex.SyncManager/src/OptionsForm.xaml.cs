/*
 * Code-behind for the options panel: it exposes the log retention days and the logging checkbox as
 * properties and dims the dependent logging controls while logging is unchecked.
 */
using System.Windows;
using System.Windows.Controls;
using Daltemex.Data;
using Daltemex.BackboneConfigData;

namespace Daltemex.SyncManager
{
	/// <summary>
	/// Interaction logic for OptionsForm.xaml
	/// </summary>
	public partial class OptionsForm : UserControl
	{
        MainForm _MainForm;
        LocalBackboneServer _LocalServer;

        public double LogDays
        {
            get { return (double)_logDays.Value; }
            set { _logDays.Value = value; }
        }

        public bool SyncLoggingEnabled
        {
            // An indeterminate checkbox state (null) reads as logging disabled.
            get { return _useLogging.IsChecked == null ? false : (bool)_useLogging.IsChecked; }
            set { _useLogging.IsChecked = value; }
        }

        public OptionsForm( MainForm mainForm, LocalBackboneServer localServer)
        {
            InitializeComponent();

            _MainForm = mainForm;
            _LocalServer = localServer;

            // Starting unchecked and disabling the dependent controls keeps the checkbox and those
            // controls consistent before any event fires.
            _useLogging.IsChecked = false;
            SetLoggingUI(false);

        }

        private void SetLoggingUI(bool enabled)
        {
            _logDays.IsEnabled = enabled;
            _verboseLogging.IsEnabled = enabled;

            // The label is only dimmed to half opacity, not disabled.
            _maxDaysText.Opacity = enabled ? 1.0 : 0.5;
        }

        private void _useLogging_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox box = sender as CheckBox;

            if( box != null )
            {
                SetLoggingUI(box.IsChecked ?? false);
            }
        }
    }
}
