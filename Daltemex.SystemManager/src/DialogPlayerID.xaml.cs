/*
 * A modal window for entering one player ID, bound through the PlayerID dependency property on the
 * window itself. Either constructor stores the caller's ID list and action. OK closes the dialog
 * with DialogResult true, and the caller then reads PlayerID.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.SystemManager
{
    /// <summary>
    ///     Interaction logic for DialogPlayerID.xaml
    /// </summary>
    public partial class DialogPlayerID : Window, INotifyPropertyChanged
    {
        #region Members

        private PlayerIDAction _PlayerIDAction;
        private List<string> _PlayerIDs;

        #endregion Members

        #region Dependency Properties

        /// <summary>
        /// Defaults to an empty string, so an unedited field reads as "".
        /// </summary>
        public static readonly DependencyProperty PlayerIDProperty = DependencyProperty.Register("PlayerID", typeof(string), typeof(DialogPlayerID), new UIPropertyMetadata(string.Empty));

        public string PlayerID
        {
            get { return (string)GetValue(PlayerIDProperty); }
            set { SetValue(PlayerIDProperty, value); }
        }

        #endregion //Dependency Properties

        #region Constructors

        /// <summary>
        /// Always centers on the given parent, unlike the other constructor, which depends on the
        /// application's main window. The two constructors also take their arguments in opposite
        /// order.
        /// </summary>
        public DialogPlayerID(Window Parent, PlayerIDAction PlayerIDAction, List<string> PlayerIDs)
        {
            Owner = Parent;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Assigned before InitializeComponent so the XAML bindings resolve against this
            // window.
            DataContext = this;

            InitializeComponent();
            _PlayerIDAction = PlayerIDAction;
            _PlayerIDs = PlayerIDs;
        }

        /// <summary>
        /// Dialog to enter a PlayerID
        /// </summary>
        public DialogPlayerID(List<string> PlayerIDs, PlayerIDAction PlayerIDAction)
        {
            // With no main window, the dialog keeps its default owner and placement.
            if (Application.Current.MainWindow != null)
            {
                Owner = Application.Current.MainWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            DataContext = this;

            InitializeComponent();
            _PlayerIDs = PlayerIDs;
            _PlayerIDAction = PlayerIDAction;
        }
        #endregion Constructors

        #region Event Handlers

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Accepts the field as entered; no checks run here.
            DialogResult = true;
        }

        private void OnNotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _PlayerID.Focus();

            // A prefilled ID is selected so that typing replaces it.
            if (!string.IsNullOrEmpty(_PlayerID.Text))
            {
                _PlayerID.SelectAll();
            }
        }

        #endregion Event Handlers

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events
    }
}
