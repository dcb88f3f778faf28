/*
 * Code-behind for the player picker dialog: Model is stored as the DataContext, the view model
 * closes the window through ISelectPlayerView.Close, and double-clicking a list item runs the view
 * model's OK command.
 */
using System.Windows;
using System.Windows.Input;
using Daltemex.Common;

namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// <para><b>Interaction Logic</b></para>
    /// 
    /// <para>This component handles the my view.  It is loosely coupled </para>
    /// 
    /// </summary>
    public partial class SelectPlayerView : Window, ISelectPlayerView
    {
        public ISelectPlayerViewModel Model
        {
            // Returns null when DataContext is unset or holds another type.
            get { return DataContext as ISelectPlayerViewModel; }
            set { DataContext = value; }
        }
        public SelectPlayerView()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }

        /// <summary>
        /// DialogResult is set before Close so the caller that opened the dialog receives the
        /// result.
        /// </summary>
        void ISelectPlayerView.Close(bool? result)
        {
            this.DialogResult = result;
            this.Close();
        }

        private void ListBoxItem_PreviewLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A ClickCount above 1 marks a double click; the CanExecute check keeps the dialog
            // open while no player is selected.
            if (e.ClickCount > 1 && Model.OKCommand.CanExecute(null))
            {
                Model.OKCommand.Execute(null);
            }
        }
    }
}
