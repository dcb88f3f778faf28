/*
 * A dialog listing each existing column as a checkable row, pre-ticking viewable ones and locking
 * non-removable ones ticked; on confirm it collects the ticked names in row order. SelectedColumns
 * holds the caller's viewable list until the button replaces it.
 */
using System.Collections.Generic;
using System.Windows;

namespace Daltemex.Controls.StandardGrid
{
	/// <summary>
	/// Interaction logic for DialogColumnChooser.xaml
	/// </summary>
	public partial class DialogColumnChooser : Window
	{
		private List<string> _ViewableColumns;

		public List<string> SelectedColumns
		{
			get { return _ViewableColumns; }
			set { _ViewableColumns = value; }
		}

		public DialogColumnChooser(List<string> ExistingColumns, List<string> ViewableColumns, List<string> NonRemovableColumns)
		{
			InitializeComponent();
			SelectedColumns = ViewableColumns;
			for (int i = 0; i < ExistingColumns.Count; i++)
			{
				ControlColumnOption item = new ControlColumnOption(ExistingColumns[i]);
				for (int j = 0; j < ViewableColumns.Count; j++)
				{
					if (ExistingColumns[i] == ViewableColumns[j])
					{
						item.Check(true);
						break;
					}
				}

				// Runs after the viewable check, so a non-removable column ends ticked and
				// disabled even when it was not in the viewable list.
				for (int k = 0; k < NonRemovableColumns.Count; k++)
				{
					if (ExistingColumns[i] == NonRemovableColumns[k])
					{
						item.Enabled(false);
						item.Check(true);
						break;
					}
				}
				LB_Columns.Items.Add(item);
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// A new list is built, so the ViewableColumns list passed to the constructor is left
			// unchanged.
			SelectedColumns = new List<string>();
			for (int i = 0; i < LB_Columns.Items.Count; i++)
			{
				if (((ControlColumnOption)LB_Columns.Items[i]).CB_Visible.IsChecked.Value)
					SelectedColumns.Add(((ControlColumnOption)LB_Columns.Items[i]).TB_ColumnName.Text);
			}
			// Setting DialogResult closes the window and makes ShowDialog return true.
			DialogResult = true;
		}
	}
}
