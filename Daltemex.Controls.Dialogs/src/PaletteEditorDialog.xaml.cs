/*
 * Wires the dialog's routed commands for edit, eye dropper, copy and paste to the commands of a
 * view model, and gives that model the view services it calls back into: selecting a list entry,
 * picking a color with the eye dropper or a color dialog, and closing with a result. The model is
 * supplied through AttachToModel, which also makes it the DataContext, and is removed by
 * DetachFromModel. Each command handler checks for a model and its command first, so with no model
 * attached every command reports disabled and does nothing.
 */
using System;

using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Daltemex.Common;
using Daltemex.Controls.EyeDropperTool;
using Daltemex.Module;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for PaletteEditorDialog.xaml
    /// </summary>
    public partial class PaletteEditorDialog : Window, IPaletteEditorDialogView
    {
        /// <summary>
        /// Null until AttachToModel runs and again after DetachFromModel; the command handlers and
        /// SelectColorBrush read the model through this field.
        /// </summary>
        private IPaletteEditorDialogViewModel _Model;

        public PaletteEditorDialog()
        {
            InitializeComponent();

            // The edit command is backed by the model's SelectColorCommand, both for running and
            // for its enabled state.
            CommandBindings.Add(new CommandBinding(ColorCollectionCommands.EditAction,
                ExecuteEditAction, CanExecuteEditAction));

            // The eye dropper command runs SelectColorUsingEyeDropperCommand and is enabled under
            // the edit condition, which the model gives both commands.
            CommandBindings.Add(new CommandBinding(ColorCollectionCommands.UseEyeDropper,
                ExecuteUseEyeDropper, CanExecuteEditAction));

          // Copy and Paste are bound on the window, so the standard copy and paste gestures inside
          // the dialog reach the model's CopyCommand and PasteCommand.
          CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, 
              ExecuteCopy, CanExecuteCopy));
          
          CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste,
              ExecutePaste, CanExecutePaste));
        }

        #region IPaletteEditorDialogView Implementation

        public void AttachToModel(IPaletteEditorDialogViewModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            _Model = model;
            // The same object serves as binding source for the XAML and as the target of the
            // command handlers.
            DataContext = model;
        }

        public void DetachFromModel()
        {
            _Model = null;
            DataContext = null;
        }

        public void SelectItem(object item)
        {
            // The named list box field is checked before use, so a call made while it is unset
            // does nothing.
            if (colorListBox != null)
            {
                colorListBox.SelectedItem = item;
            }
        }

        /// <summary>
        /// The method returns true with the picked color only when the eye dropper dialog returns
        /// true. On cancel, or on any exception other than OutOfMemoryException (which is logged
        /// through Trace), it returns false and sets the color to Transparent.
        /// </summary>
        public bool SelectColorUsingEyeDropper(out Color selectedColor)
        {
            try
            {
                var d = EyeDropperToolFactory.GetMainWindowTool();
                var result = d.ShowDialog();
                if (result == true)
                {
                    selectedColor = d.Color;
                    return true;
                }
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                {
                    // don't handle out of memory exception
                    throw;
                }
                Trace.TraceError("Ex {0}", ex);
            }
            selectedColor = Colors.Transparent;
            return false;
        }

        /// <summary>
        /// The dialog starts at currentColor's color when one is given, and it lists the model's
        /// saved colors, so a model must be attached. Owner and Colors are cleared once the dialog
        /// closes, which drops the dialog's references to this window and to the model's list.
        /// </summary>
        public bool SelectColorBrush(SolidColorBrush currentColor, out SolidColorBrush selectedColor)
        {
            var d = new ColorSelectDialog();
            var c = currentColor;
            if (c != null) d.Color = c.Color;
            d.Colors = _Model.SavedColors;
            d.Owner = this;
            d.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var result = d.ShowDialog();
            d.Owner = null;
            d.Colors = null;
            if (result == true)
            {
                // If the confirmed color equals the current one, the same brush instance is
                // returned. For example, a current red brush confirmed as red comes back as that
                // object, and a caller can spot "no change" by reference.
                if (c != null && d.Color == c.Color)
                {
                    selectedColor = c;
                }
                else
                    selectedColor = new SolidColorBrush(d.Color);
                return true;
            }
            selectedColor = null;
            return false;
        }

        /// <summary>
        /// Setting DialogResult closes the window when it was shown with ShowDialog, and that value
        /// becomes ShowDialog's return value.
        /// </summary>
        public void OkClose()
        {
            DialogResult = true;
        }

        public void CancelClose()
        {
            DialogResult = false;
        }

        /// <summary>
        /// Returns null when nothing is selected or when the selected item is not a
        /// SolidColorBrush.
        /// </summary>
        public SolidColorBrush GetCurrentSelection()
        {
            return colorListBox.SelectedItem as SolidColorBrush;
        }

        #endregion IPaletteEditorDialogView Implementation

      /// <summary>
      /// This handler also decides whether the eye dropper command is enabled, as set up in the
      /// constructor.
      /// </summary>
      private void CanExecuteEditAction(object sender, CanExecuteRoutedEventArgs e)
      {
          if (_Model != null && _Model.SelectColorCommand != null)
          {
              e.CanExecute = _Model.SelectColorCommand.CanExecute(null);
          }
          else
          {
              e.CanExecute = false;
          }
      }

    private void ExecuteEditAction(object sender, ExecutedRoutedEventArgs e)
      {
          if (_Model != null && _Model.SelectColorCommand != null)
          {
              _Model.SelectColorCommand.Execute(null);
          }
      }

    private void ExecuteUseEyeDropper(object sender, ExecutedRoutedEventArgs e)
    {
      if (_Model != null && _Model.SelectColorUsingEyeDropperCommand != null)
        _Model.SelectColorUsingEyeDropperCommand.Execute(null);
    }

    private void CanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
    {
      if (_Model != null && _Model.CopyCommand != null)
        e.CanExecute = _Model.CopyCommand.CanExecute(null);
      else
        e.CanExecute = false;
    }

    private void ExecuteCopy(object sender, ExecutedRoutedEventArgs e)
    {
      if (_Model != null && _Model.CopyCommand != null)
        _Model.CopyCommand.Execute(null);
    }

    private void CanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
    {
      if (_Model != null && _Model.PasteCommand != null)
        e.CanExecute = _Model.PasteCommand.CanExecute(null);
      else
        e.CanExecute = false;
    }

    private void ExecutePaste(object sender, ExecutedRoutedEventArgs e)
    {
      if (_Model != null && _Model.PasteCommand != null)
        _Model.PasteCommand.Execute(null);
    }

    /// <summary>
    /// A click count above one (a double click) raises the edit command on this window, so it runs
    /// through the EditAction binding. The event is not marked handled, so the click still reaches
    /// the list item and selects it.
    /// </summary>
    private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount > 1)
            {
                ColorCollectionCommands.EditAction.Execute(null, this);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The modal style is applied from the Loaded handler rather than from the constructor.
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }
    }
}
