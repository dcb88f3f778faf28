/*
 * Shows the upgrade dialog and blocks every close attempt, by the user or by code, until CanClose
 * is set to true, because Closing is cancelled whenever it is false.
 */
using System.Windows;
using Daltemex.Common;

namespace Daltemex.Studio.Upgrade
{
	/// <summary>
	/// Interaction logic for StudioUpgradeWindow.xaml
	/// </summary>
	public partial class StudioUpgradeWindow : Window
	{
		public static readonly DependencyProperty CanCloseProperty =
		DependencyProperty.Register("CanClose", typeof(bool), typeof(StudioUpgradeWindow), new UIPropertyMetadata(false));
		public bool CanClose
		{
			get { return (bool)GetValue(CanCloseProperty); }
			set { SetValue(CanCloseProperty, value); }
		}

		public StudioUpgradeWindow()
		{
			InitializeComponent();
			Loaded += OnWindowLoaded;
			Closing += OnClosing;
		}

		private void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			// Applied on Loaded, after the window has been created and laid out.
			WindowHelper.SetModalDialogWithNoIconSyle(this);
		}

		private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = !CanClose;
		}
	}
}
