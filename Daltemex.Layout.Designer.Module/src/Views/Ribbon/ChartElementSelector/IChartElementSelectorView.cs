/*
 * Chart element selector view exposing a settable reference to its model.
 */
namespace Daltemex.Presentation.Design.Views.Ribbon.ChartElementSelector
{
    using Daltemex.Presentation.Controls;

    public interface IChartElementSelectorView
    {
        IChartElementSelectorViewModel Model { get; set; }
    }
}
