/*
 * Browser position model that exposes top and left as property wrappers, offers static and
 * data-bound type commands, and reports through property-change notification which of its two
 * position panels, IE or modern, is visible.
 */
using Daltemex.Presentation.Controls;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;

namespace Daltemex.Presentation.Design.Views.Ribbon.WebViews
{
    public interface IBrowserPositionViewModel : INotifyPropertyChanged
    {
        IBrowserPositionView View { get; }

        PropertyWrapper TopProperty { get; }
        PropertyWrapper LeftProperty { get; }

        ICommand ChangePropertyTypeStatic { get; }
        ICommand ChangePropertyTypeDataBound { get; }

        bool IEBrowserPositionVisibility { get; }
        bool ModernBrowserPositionVisibility { get; }

        void SelectionChanged();
    }
}
