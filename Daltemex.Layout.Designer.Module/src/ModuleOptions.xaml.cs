using System.Windows;
using System.Windows.Controls;
using DevComponents.WPF.Controls;
using Daltemex.Common;


namespace Daltemex.Presentation.Design
{
	/// <summary>
	/// UserControl for the Module Options.
	/// </summary>
	public partial class ModuleOptions : UserControl
	{
		private ModuleOptionsViewModel _ViewModel;

		/// <summary>
		/// Gets or sets the view model.
		/// </summary>
		public ModuleOptionsViewModel ViewModel
		{
			get { return this._ViewModel; }
			// The view model also becomes the DataContext, so the XAML bindings follow whatever
			// instance is assigned here.
			set
			{
				_ViewModel = value;
				this.DataContext = value;
			}
		}
		public ModuleOptions()
		{
			InitializeComponent();
		}
	}

}
