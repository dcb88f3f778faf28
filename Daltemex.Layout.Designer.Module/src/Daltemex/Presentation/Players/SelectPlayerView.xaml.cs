/*
 * Dialog for picking a player. Its Model is simply the DataContext. The view-model closes it
 * through ISelectPlayerView with a dialog result. Double-clicking a list item runs the model's OK
 * command when it can execute.
 */
using Daltemex.Common;
using System.Windows;
using System.Windows.Input;

namespace Daltemex.Presentation.Players
{
	/// <summary>
	/// Interaction logic for SelectPlayerView.xaml
	/// </summary>
	public partial class SelectPlayerView : Window, ISelectPlayerView
	{

        #region ISelectPlayerView Implementation
        public ISelectPlayerViewModel Model { get { return this.DataContext as ISelectPlayerViewModel; } set { this.DataContext = value; } }

		void ISelectPlayerView.Close(bool? result)
		{
			// WPF throws here unless the window was shown with ShowDialog.
			this.DialogResult = result;
			this.Close();
		}


        #endregion

        public SelectPlayerView()
		{
			this.InitializeComponent();
		}

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }

        private void ListBoxItem_PreviewLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A ClickCount above one catches the second click of a double-click. Model must
            // already be set.
            if (e.ClickCount > 1 && this.Model.OKCommand.CanExecute(null))
            {
                this.Model.OKCommand.Execute(null);
            }
        }
    }
}
