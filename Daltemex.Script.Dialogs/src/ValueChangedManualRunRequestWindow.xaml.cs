/*
 * A modal dialog that collects a task name and a changed-item locator, and returns true only when
 * the changed item is not blank. The locator can be typed or chosen through a picker opened with
 * the server and connection passed to the constructor. The window is its own data context, so its
 * XAML resolves against the two properties.
 */
using System.Windows;
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Script.Module.Core;

namespace Daltemex.Script.Dialogs
{
    /// <summary>
    /// Interaction logic for ValueChangedManualRunRequestWindow.xaml
    /// </summary>
    public partial class ValueChangedManualRunRequestWindow : Window
    {
        /// <summary>
        /// Both properties default to an empty string, so their getters return "" rather than null
        /// until a value is set.
        /// </summary>
        public static readonly DependencyProperty TaskNameProperty = DependencyProperty.Register("TaskName", typeof(string), typeof(ValueChangedManualRunRequestWindow), new UIPropertyMetadata( "" ) );
        public static readonly DependencyProperty ChangedItemProperty = DependencyProperty.Register("ChangedItem", typeof(string), typeof(ValueChangedManualRunRequestWindow), new UIPropertyMetadata( "" ) );
        LocalBackboneServer _Server;
        BackboneConnection _Connection;

        public string TaskName
        {
            get
            {
                return ((string)(GetValue(TaskNameProperty)));
            }
            set
            {
                SetValue(TaskNameProperty, value );
            }
        }

        public string ChangedItem
        {
            get
            {
                return ((string)(GetValue(ChangedItemProperty)));
            }
            set
            {
                SetValue(ChangedItemProperty, value);
            }
        }


        public ValueChangedManualRunRequestWindow( LocalBackboneServer server, BackboneConnection connection )
        {
            InitializeComponent();
            DataContext = this;

            _Server = server;
            _Connection = connection;
        }

        private void _ValueChangedManualRunRequestWindow_Loaded( object sender, RoutedEventArgs e )
        {
            WindowHelper.RemoveMinMax( this );
            WindowHelper.SetModalDialogWithNoIconSyle( this );
        }

        private void _ChangedItemButton_Click( object sender, RoutedEventArgs e )
        {
            // This is the starting locator for the picker when the text box is blank or
            // whitespace. Otherwise the typed text seeds the picker.
            string locator = "||Data|Sources|DataPipe";

            if ( !string.IsNullOrWhiteSpace( _ChangedItemTextBox.Text ) )
                locator = _ChangedItemTextBox.Text;

            string returnValue = null;
            returnValue = LocatorHelper.GetLocator( _Server, _Connection, GetWindow( this ), locator, false, false );

            // A null or empty result from the picker leaves the current text unchanged.
            if ( returnValue != null && returnValue != "" )
            {
                _ChangedItemTextBox.Text = returnValue;
            }
        }

        private void _OKButton_Click( object sender, RoutedEventArgs e )
        {
            // A blank or whitespace-only value shows a message and keeps the dialog open without
            // setting DialogResult.
            if ( string.IsNullOrWhiteSpace( ChangedItem ) )
            {
                System.Windows.MessageBox.Show( Properties.Resources.ValueChangedManualRunRequestInvalidChangedItem );
                return;
            }

            // Setting DialogResult makes ShowDialog return true. WPF only allows this when the
            // window was opened with ShowDialog.
            this.DialogResult = true;
            Close();
        }

        private void _CancelButton_Click( object sender, RoutedEventArgs e )
        {
            this.DialogResult = false;
            Close();
        }
    }
}
