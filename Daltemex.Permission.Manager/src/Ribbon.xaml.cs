/*
 * Code-behind for the Ribbon user control; it only loads its XAML content.
 */
using DevComponents.WpfRibbon;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Permission.Manager
{
	public partial class Ribbon : UserControl
	{
		#region Constructors

		public Ribbon()
		{
			InitializeComponent();
		}

		#endregion
	}
}
