using System.Windows;
using System.Windows.Controls;
using Daltemex.Moxie.ImageResources;

namespace Daltemex.SyncManager
{
	/// <summary>
	/// Interaction logic for SyncManagerViewNoServiceInstanceFound.xaml
	/// </summary>
	public partial class SyncManagerViewNoServiceInstanceFound : UserControl
	{
		/// <summary>
		/// Shows an empty grid and draws no dashed rectangle when it gets keyboard focus.
		/// </summary>
		public SyncManagerViewNoServiceInstanceFound()
		{
			this.InitializeComponent();

            // Remove focus rectangle...
            this.FocusVisualStyle = null; 
		}
	}
}
