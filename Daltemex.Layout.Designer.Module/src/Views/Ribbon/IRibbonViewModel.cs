/*
 * Ribbon model with its view, an initialization step and a notification that the selection was
 * updated.
 */
namespace Daltemex.Presentation.Design.Views.Ribbon
{
    public interface IRibbonViewModel
    {
        IRibbonView View { get; }

        void Initialize();

        void SelectionUpdated();
    }
}
