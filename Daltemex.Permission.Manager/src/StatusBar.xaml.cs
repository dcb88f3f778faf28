using System.Windows;
using System.Windows.Controls;
using Infralution.Localization.Wpf;

namespace Daltemex.Permission.Manager
{
	/// <summary>
	/// Interaction logic for StatusBar.xaml
	/// </summary>
	public partial class StatusBar : UserControl
	{
		/// <summary>
		/// Empty control with no content of its own.
		/// </summary>
		public StatusBar()
		{
			InitializeComponent();
		}
	}
}
