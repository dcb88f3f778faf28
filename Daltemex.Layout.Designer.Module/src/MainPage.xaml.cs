/*
 * Code-behind for a designer page that re-raises dock-window closing events from this page and
 * exposes the timeline window group. When a group becomes floating, its host window gets a minimum
 * size and is kept out of the taskbar.
 */
using System.Windows;
using System.Windows.Controls;
using Daltemex.Undo;

using DockSite = DevComponents.WpfDock.DockSite;
using Daltemex.Presentation.Design;
using DevComponents.WpfDock;

namespace Daltemex.Presentation.Design
{
	/// <summary>
	/// Interaction logic for MainPage.xaml
	/// </summary>
	public partial class MainPage : UserControl
	{
		public event CancelSourceRoutedEventHandler DockWindowClosing;

		public DockWindowGroup TimelineWindowGroup
		{
			get { return this._TimelineWindowGroup; }
		}

		public MainPage()
		{
			InitializeComponent();
		}

		private void DockWindow_Closing(object sender, CancelSourceRoutedEventArgs e)
		{
			// Reading the delegate into a local before the null check means a handler removed in
			// between cannot cause a null invocation. The same args are passed on, so subscribers
			// can still cancel the close.
			var handler = this.DockWindowClosing;
			if (handler != null)
				handler(this, e);
		}

		private void TimelineWindowGroup_AfterDocked(object sender, DockRoutedEventArgs e)
		{
			DockWindowGroup dockWindowGroup = e.DockControl as DockWindowGroup;
			// The cast yields null for other dock controls, and docked groups are left unchanged.
			if (dockWindowGroup != null && dockWindowGroup.IsFloating)
			{
				Window floatingWindow = Window.GetWindow(dockWindowGroup);
				floatingWindow.MinHeight = 200;
				floatingWindow.MinWidth = 800;
				floatingWindow.ShowInTaskbar = false;
			}
		}
	}
}
