/*
 * Places a MoxieDataSheetGrid inside the control's _ScrollViewer, creating the grid when
 * OnLoadGridWrapper runs rather than in the constructor.
 */
using Daltemex.Data;
using System.Windows;
using System.Windows.Controls;

using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.Controls.Cells;

namespace Daltemex.DataManager
{
    /// <summary>
    /// Interaction logic for GridWrapper.xaml
    /// </summary>
    public partial class GridWrapper : UserControl
    {
        /// <summary>
        /// Null until OnLoadGridWrapper runs; each run replaces it with a new grid.
        /// </summary>
        public MoxieDataSheetGrid grid;

        public GridWrapper()
        {
            InitializeComponent();
        }       

        private void OnLoadGridWrapper(object sender, RoutedEventArgs e)
        {
            grid = new MoxieDataSheetGrid();
            _ScrollViewer.Content = grid;
        }
    }
}
