/*
 * Exposes the text of three status-bar panes, which are declared in the accompanying markup, as
 * string properties that read and write each pane's Text directly; InitializeComponent must run
 * first to create them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.SystemManager
{
	/// <summary>
	/// Interaction logic for StatusBarCtrl.xaml
	/// </summary>
	public partial class StatusBarCtrl
	{
		public string Status1Text
		{
			get { return _StatusBar1.Text; }
			set { _StatusBar1.Text = value; }
		}
		public string Status2Text
		{
			get { return _StatusBar2.Text; }
			set { _StatusBar2.Text = value; }
		}
		public string Status3Text
		{
			get { return _StatusBar3.Text; }
			set { _StatusBar3.Text = value; }
		}

		public StatusBarCtrl()
		{
			this.InitializeComponent();
		}
	}
}
