/*
 * Code-behind for the chart element selector control. Its Model is just the DataContext, so
 * assigning a view model makes it the source of the view's bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Presentation.Design.Views.Ribbon.ChartElementSelector
{
    /// <summary>
    /// Interaction logic for ChartElementSelectorView.xaml
    /// </summary>
    public partial class ChartElementSelectorView : UserControl, IChartElementSelectorView
    {
        public ChartElementSelectorView()
        {
            InitializeComponent();
        }

        public IChartElementSelectorViewModel Model
        {
            get { return this.DataContext as IChartElementSelectorViewModel; }
            set { this.DataContext = value; }
        }

    }
}
