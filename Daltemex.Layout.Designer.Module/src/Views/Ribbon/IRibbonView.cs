/*
 * Ribbon view exposing a settable reference to its ribbon model.
 */
namespace Daltemex.Presentation.Design.Views.Ribbon
{
    public interface IRibbonView
    {
        IRibbonViewModel Model { get; set; }
    }
}
