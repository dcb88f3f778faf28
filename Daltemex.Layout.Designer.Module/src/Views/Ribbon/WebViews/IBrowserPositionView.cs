/*
 * Browser position view exposing a settable reference to its model.
 */
namespace Daltemex.Presentation.Design.Views.Ribbon.WebViews
{
    public interface IBrowserPositionView
    {
        IBrowserPositionViewModel Model { get; set; }
    }
}
