/*
 * Code-behind for the log cache disk page: takes its LoggingServerCacheDiskViewModel from the
 * control's resources and refreshes disk information when the view is built and whenever the cache
 * path text or the size spin box changes. A Windows Forms folder dialog lets the user pick the
 * cache folder.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

using Daltemex.Moxie.ContentLogging.Configuration.ViewModels;
using Daltemex.Moxie.ContentLogging.Configuration.Properties;

namespace Daltemex.Moxie.ContentLogging.Configuration.Views
{
	public partial class LoggingServerCacheDisk : System.Windows.Controls.UserControl
	{
		#region fields
		private LoggingServerCacheDiskViewModel _viewModel;
		#endregion

		#region props
		public LoggingServerCacheDiskViewModel CurrentViewModel
		{
			get
			{
				return _viewModel;
			}
			set
			{
				_viewModel = value;
			}
		}
		#endregion

		public LoggingServerCacheDisk()
		{
			InitializeComponent();

			// The view model is the instance declared in the XAML resource keyed viewModel, not
			// one created here.
			_viewModel = this.Resources["viewModel"] as LoggingServerCacheDiskViewModel;
			_viewModel.GetHardDiskInformation();
		}

		#region methods
		// path to the log cache, or the size of it, have changed
		private void _loggingCachePath_TextChanged(object sender, TextChangedEventArgs e)
		{
			// The null check covers any event raised before the constructor assigns _viewModel.
			if (this._viewModel != null)
			{
				this._viewModel.GetHardDiskInformation();
			}
		}

		private void MB_Value_Spinbox_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Nullable<double>> e)
		{
			if (this._viewModel != null)
			{
				this._viewModel.GetHardDiskInformation();
			}
		}
		
		private void _loggingCachePathBrowse_button_Click(object sender, RoutedEventArgs e)
		{
			if (_viewModel != null)
			{
				FolderBrowserDialog fbd = new FolderBrowserDialog();
				fbd.SelectedPath = _viewModel.LogServerCacheLocation; // this will require add reference to System.Wndows.Forms
				fbd.Description = Properties.Resources.LogServerCacheLocation;

				// Only OK writes the chosen folder back; cancelling keeps the current location.
				if (fbd.ShowDialog() == DialogResult.OK)
				{
					_viewModel.LogServerCacheLocation = fbd.SelectedPath;
				}
				fbd.Dispose();
			}
		}

		#endregion
	}
}
