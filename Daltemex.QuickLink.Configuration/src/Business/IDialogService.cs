using Daltemex.QuickLink.Configuration.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Daltemex.QuickLink.Configuration.Business
{
    /// <summary>
    /// Provides an interface definition for objects supporting translation into the MVVM pattern.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Returns an enumerable collection of all registered system dialog views.
        /// </summary>
        ReadOnlyCollection<FrameworkElement> Views { get; }

        /// <summary>
        /// Registers the specified system dialog view with the active dialog service.
        /// </summary>
        void Register(FrameworkElement view);

        /// <summary>
        /// Unregisters the specified system dialog view with the active dialog service.
        /// </summary>
        void Unregister(FrameworkElement view);

        /// <summary>
        /// Shows the Window that is associated with the specified viewmodel.
        /// </summary>
        Nullable<bool> ShowDialog(object ownerViewModel, object viewModel);

        /// <summary>
        /// Shows a Window of the specified type for the specified viewmodel.
        /// </summary>
        Nullable<bool> ShowDialog<T>(object ownerViewModel, object viewModel) where T : Window;

        /// <summary>
        /// Shows the interaction message box to the end user.
        /// </summary>
        MessageBoxResult ShowMessageBox(
            object ownerViewModel,
            string messageBoxText,
            string caption,
            MessageBoxButton button,
            MessageBoxImage icon);
    }
}
