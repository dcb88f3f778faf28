/*
 * One row of the column chooser: a column name shown beside a visibility checkbox that the owning
 * dialog can tick or lock.
 */
using System.Windows.Controls;

namespace Daltemex.Controls.StandardGrid
{
	/// <summary>
	/// Interaction logic for ControlColumnOption.xaml
	/// </summary>
	public partial class ControlColumnOption : UserControl
	{
		public ControlColumnOption(string ColumnName)
		{
			InitializeComponent();
			TB_ColumnName.Text = ColumnName;
		}


		public void Check(bool value)
		{
			CB_Visible.IsChecked = value;
		}

		/// <summary>
		/// Disables both the checkbox and the label, so a locked column can no longer be unticked.
		/// </summary>
		public void Enabled(bool value)
		{
			CB_Visible.IsEnabled = value;
			TB_ColumnName.IsEnabled = value;
		}
	}
}
