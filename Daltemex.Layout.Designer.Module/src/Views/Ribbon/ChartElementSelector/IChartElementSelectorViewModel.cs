/*
 * Selector model exposing its view and an observable collection of dependency objects that holds
 * the chart element wrappers.
 */
namespace Daltemex.Presentation.Design.Views.Ribbon.ChartElementSelector
{
    using System.Collections.ObjectModel;
    using System.Windows;

    public interface IChartElementSelectorViewModel
    {
        IChartElementSelectorView View { get; }

        ObservableCollection<DependencyObject> ChartElementsWrappers { get; }
    }
}
