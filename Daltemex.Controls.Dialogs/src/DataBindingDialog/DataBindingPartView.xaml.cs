/*
 * WPF user control whose constructor only loads its markup through InitializeComponent; the data
 * binding dialog creates one per data panel and gives it the dialog's view model as DataContext.
 */
using System.Windows.Controls;
using Infralution.Localization.Wpf;
using Daltemex.Data.Extensions;
using Daltemex.Common.ExtensionMethods;

namespace Daltemex.Controls.Dialogs.DataBindingDialog
{
	public partial class DataBindingPartView : System.Windows.Controls.UserControl
	{
		public DataBindingPartView()
		{
			InitializeComponent();
		}
	}
}
