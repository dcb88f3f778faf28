/*
 * Hosts a MoxieDataSheetGrid in the control's scroll viewer; the public grid field stays null
 * until OnLoadGridWrapper creates it.
 */
using System.Windows;
using System.Windows.Controls;
using Daltemex.PlayerView.Common;

namespace Daltemex.Controls
{
    public partial class GridWrapper : UserControl
    {
        public MoxieDataSheetGrid grid;

        public GridWrapper()
        {
            InitializeComponent();
        }

        private void OnLoadGridWrapper( object sender, RoutedEventArgs e )
        {
            grid = new MoxieDataSheetGrid();

            _ScrollViewer.Content = grid;

        }
    }
}
