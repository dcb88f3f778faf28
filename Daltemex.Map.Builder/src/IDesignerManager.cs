/*
 * Gives the active designer, data window visibility, a state setter and a state change event, plus
 * inherited property change and property managing.
 */
using Daltemex.Presentation.Controls;
using System.ComponentModel;

namespace Daltemex.MapBuilder
{
    public interface IDesignerManager : INotifyPropertyChanged, IPropertyManager
    {
        IMapDesigner ActiveDesigner { get; }
        event System.EventHandler DesignStateChanged;
        void SetDesignerState(DesignerState proposedState);
        bool IsDataWindowVisible { get; }
    }
}
