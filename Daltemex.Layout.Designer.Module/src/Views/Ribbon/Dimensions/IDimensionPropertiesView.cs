/*
 * Dimension properties view exposing a settable reference to its model.
 */
namespace Daltemex.Presentation.Design.Views.Ribbon.Dimensions
{
    using Daltemex.Presentation.Controls;

    public interface IDimensionPropertiesView
    {
        IDimensionPropertiesViewModel Model { get; set; }
    }
}
