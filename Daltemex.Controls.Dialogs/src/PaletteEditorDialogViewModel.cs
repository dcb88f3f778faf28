/*
 * Edits a color palette as a list of brushes behind a dialog view, with copy, paste, pick and
 * eye-dropper commands. Setting ColorList copies the brushes into the ColorPalette collection that
 * the view binds to. Edits replace entries in that collection in place and set a changes flag. On
 * OK, ColorList is replaced with a snapshot of the collection, but only if that flag is set. The
 * view and the two clipboard text converters are supplied by the caller, and Close drops them,
 * after which commands that need them do nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Daltemex.Controls.Commands;

namespace Daltemex.Controls.Dialogs
{
    public class PaletteEditorDialogViewModel : INotifyPropertyChanged, IPaletteEditorDialogViewModel
    {

        #region Private Members

        /// <summary>
        /// Set by any in-place replacement or paste, never reset; decides whether OK writes the
        /// edited palette back to ColorList.
        /// </summary>
        private bool _ChangesMade;

        private Func<IList<Color>, string> _ToClipboardFormatTransformer;
        private Func<string, IList<Color>> _FromClipboardFormatTransformer;
        private IPaletteEditorDialogView _View;
        private IList<SolidColorBrush> _ColorList;

        /// <summary>
        /// The same instance is kept for the object's life and only cleared and refilled, so
        /// bindings to ColorPalette never need to be re-established.
        /// </summary>
        private ObservableCollection<SolidColorBrush> _Data = new ObservableCollection<SolidColorBrush>();
        private SolidColorBrush _SelectedColor;
        private bool _IsColorEditorEnabled;
        DelegateCommand<Object> _SelectColorCommand;
        DelegateCommand<Object> _selectColorUsingEyeDropperCommand;
        DelegateCommand<Object> _CopyCommand;
        DelegateCommand<Object> _PasteCommand;
        DelegateCommand<Object> _OkCommand;
        DelegateCommand<Object> _CancelCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Only the view is required; either transformer may be null, which makes copy or paste
        /// respectively a no-op.
        /// </summary>
        public PaletteEditorDialogViewModel(
            IPaletteEditorDialogView view,
            Func<IList<Color>, string> toClipboardFormatTransformer,
            Func<string, IList<Color>> fromClipboardFormatTransformer
        )
        {
            if (view == null) { throw new ArgumentNullException("view"); }

            this._View = view;
            this._ToClipboardFormatTransformer = toClipboardFormatTransformer;
            this._FromClipboardFormatTransformer = fromClipboardFormatTransformer;

            // The pick and eye-dropper commands share the same always-true can-execute check.
            this._SelectColorCommand = new DelegateCommand<Object>((s) => ExecuteSelectColorCommand(), (s) => CanExecuteSelectColorCommand());
            this._selectColorUsingEyeDropperCommand = new DelegateCommand<Object>((s) => ExecuteSelectColorUsingEyeDropperCommand(), (s) => CanExecuteSelectColorCommand());
            this._CopyCommand = new DelegateCommand<Object>((s) => ExecuteCopy(), (s) => CanExecuteCopy());
            this._PasteCommand = new DelegateCommand<Object>((s) => ExecutePaste(), (s) => CanExecutePaste());
            this._OkCommand = new DelegateCommand<Object>((s) => ExecuteOkClose(), (s) => CanExecuteOkClose());
            this._CancelCommand = new DelegateCommand<Object>((s) => ExecuteCancelClose(), (s) => CanExecuteCancelClose());
        }

        #endregion

        #region IPaletteEditorDialogViewModel Interface Impl

        public IPaletteEditorDialogView View 
        { 
            get { return this._View; }
        }

        public ObservableCollection<SolidColorBrush> ColorPalette 
        { 
            get { return this._Data; } 
        }

        public IList<SolidColorBrush> ColorList 
        {
            get
            {
                return this._ColorList;
            }
            // Passing null leaves the palette empty, since RefreshModel clears first and skips the
            // copy.
            set 
            {
                this._ColorList = value;

                // Update data model avoiding full recreation - Just adding the elements
                RefreshModel(_ColorList);

                OnPropertyChanged("ColorList");

            }
        }

        public ColorCollection SavedColors
        {
            get;
            set;
        }

        /// <summary>
        /// Equality is by reference, so a new brush instance of an identical color still counts as
        /// a change and goes through replacement.
        /// </summary>
        public SolidColorBrush SelectedColor
        {
            get
            {
                return _SelectedColor;
            }
            set
            {
                if (this._SelectedColor != value)
                {
                    this._SelectedColor = value;
                    OnPropertyChanged("SelectedColor");
                    // The editor is enabled exactly when a brush is selected.
                    IsColorEditorEnabled = _SelectedColor != null;

                    // Handles a new brush instance arriving through a binding as well as through
                    // the commands, by swapping it into the list.
                    EnsureSelectionReplacement();
                }
            }
        }

        public bool IsColorEditorEnabled
        {
            get
            {
                return _IsColorEditorEnabled;
            }
            set
            {
                if (_IsColorEditorEnabled != value)
                {
                    this._IsColorEditorEnabled = value;
                    OnPropertyChanged("IsColorEditorEnabled");
                }
            }
        }

        public ICommand SelectColorCommand
        {
            get
            {
                return this._SelectColorCommand;
            }
            // A value that is not a DelegateCommand<Object> is stored as null by the as-cast; the
            // same holds for the other command setters.
            set
            {
                if (this._SelectColorCommand != value)
                {
                    this._SelectColorCommand = value as DelegateCommand<Object>;
                    OnPropertyChanged("SelectColorCommand");
                }
            }
        }

        public ICommand SelectColorUsingEyeDropperCommand
        {
            get
            {
                return this._selectColorUsingEyeDropperCommand;
            }
            set
            {
                if (this._selectColorUsingEyeDropperCommand != value)
                {
                    this._selectColorUsingEyeDropperCommand = value as DelegateCommand<Object>;
                    OnPropertyChanged("SelectColorUsingEyeDropperCommand");
                }
            }
        }

        public ICommand CopyCommand
        {
            get
            {
                return this._CopyCommand;
            }
            set
            {
                if (this._CopyCommand != value)
                {
                    this._CopyCommand = value as DelegateCommand<Object>;
                    OnPropertyChanged("CopyCommand");
                }
            }
        }

        public ICommand PasteCommand
        {
            get
            {
                return this._PasteCommand;
            }
            set
            {
                if (this._PasteCommand != value)
                {
                    this._PasteCommand = value as DelegateCommand<Object>;
                    OnPropertyChanged("PasteCommand");
                }
            }
        }

        public ICommand OkCommand
        {
            get
            {
                return this._OkCommand;
            }
            set
            {
                if (this._OkCommand != value)
                {
                    this._OkCommand = value as DelegateCommand<Object>;
                    OnPropertyChanged("OkCommand");
                }
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return this._CancelCommand;
            }
            set
            {
                if (this._CancelCommand != value)
                {
                    this._CancelCommand = value as DelegateCommand<Object>;
                    OnPropertyChanged("CancelCommand");
                }
            }
        }

        /// <summary>
        /// After this every handler that checks View does nothing, and copy and paste return early
        /// on the null transformers; the palette collection itself is kept.
        /// </summary>
        public void Close()
        {
            // Remember to null out the references
            _FromClipboardFormatTransformer = null;
            _ToClipboardFormatTransformer = null;

            _View = null;
            SavedColors = null;
        }

        #endregion

        #region Command Handlers

        private bool CanExecuteSelectColorCommand()
        {
            return true;
        }

        private void ExecuteSelectColorCommand()
        {
            if (this.View != null)
            {
                SolidColorBrush oldSelectedColor = SelectedColor;
                SolidColorBrush newSelectedColor = null;
                // The view reports whether the user confirmed; on cancel the selection and list
                // stay untouched.
                if (View.SelectColorBrush(oldSelectedColor, out newSelectedColor))
                {
                    // Update model
                    SelectedColor = newSelectedColor;

                    // The SelectedColor setter has usually swapped the brush in already, so this
                    // call only acts if the old brush is still in the list.
                    EnsureSelectionReplacement(oldSelectedColor, newSelectedColor);
                }
            }
        }

        private void ExecuteSelectColorUsingEyeDropperCommand()
        {
            Color selectedColor;

            // The eye-dropper returns a Color, so a fresh brush is built and always differs by
            // reference from the current one.
            if (this.View != null && this.View.SelectColorUsingEyeDropper(out selectedColor))
            {
                SolidColorBrush oldSelectedColor = SelectedColor;
                SolidColorBrush newSelectedColor = new SolidColorBrush(selectedColor);

                // Update model
                SelectedColor = newSelectedColor;

                EnsureSelectionReplacement(oldSelectedColor, newSelectedColor);
            }
        }

        /// <summary>
        /// Example: with the list [A, B, C], the view reporting B as selected, and SelectedColor
        /// set to a new brush N, IndexOf(N) is -1, so B at index 1 is replaced, giving [A, N, C],
        /// and the view selects N.
        /// </summary>
        private void EnsureSelectionReplacement()
        {
            SolidColorBrush selected = SelectedColor;

            if (selected != null && this.View != null)
            {
                int index = this._Data.IndexOf(selected);

                // If index == -1 then the selected brush is a new instance and must replace the current selection in the list
                // This can occur because of the strategy used for updating the color result
                if (index == -1 && this.View.GetCurrentSelection() != selected)
                {
                    EnsureSelectionReplacement(this.View.GetCurrentSelection(), selected);
                }
            }
        }

        /// <summary>
        /// Does nothing when the existing brush is not in the list or the replacement is null;
        /// otherwise it replaces at the same index so order and count are preserved.
        /// </summary>
        private void EnsureSelectionReplacement(SolidColorBrush existing, SolidColorBrush replacement)
        {
            if (replacement != null && this.View != null)
            {
                int index = this._Data.IndexOf(existing);

                if (index >= 0)
                {
                    _ChangesMade = true;

                    this._Data[index] = replacement;

                    this.View.SelectItem(replacement);
                }
            }
        }

        private bool CanExecuteCancelClose()
        {
            return true;
        }

        private void ExecuteCancelClose()
        {
            if (this.View != null)
            {
                this.View.CancelClose();
            }
        }

        private bool CanExecuteOkClose()
        {
            return true;
        }

        private void ExecuteOkClose()
        {
            if (this.View != null)
            {
                this.View.OkClose();

                // Without edits ColorList keeps the caller's original list instance.
                if (_ChangesMade)
                {
                    this._ColorList = _Data.ToList();
                }
            }
        }

        private bool CanExecutePaste()
        {
            return true;
        }

        private void ExecutePaste()
        {
            PasteFromClipboard();
        }

        private bool CanExecuteCopy()
        {
            return true;
        }

        /// <summary>
        /// A snapshot is taken so the clipboard conversion works on a fixed list.
        /// </summary>
        private void ExecuteCopy()
        {
            List<SolidColorBrush> colorList = _Data.ToList();

            CopyToClipboard(colorList);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Clear-and-add rather than assigning a new collection, so observers of ColorPalette see
        /// the change on the same instance.
        /// </summary>
        private void RefreshModel(IList<SolidColorBrush> colorList)
        {
            _Data.Clear();

            if (colorList != null)
            {
                foreach (SolidColorBrush color in colorList)
                {
                    _Data.Add(color);
                }
            }
        }

        private void CopyToClipboard(IList<SolidColorBrush> colorList)
        {
            if (colorList == null || _ToClipboardFormatTransformer == null) 
            {
                return;
            }

            try
            {
                // Only the Color of each brush is passed on; other brush properties such as
                // opacity are not copied.
                List<Color> colors = new List<Color>(colorList.Select(c => c.Color));

                string textValue = _ToClipboardFormatTransformer(colors);

                IDataObject clipBoardData = new DataObject();
                clipBoardData.SetData(DataFormats.UnicodeText, textValue);

                // The true argument keeps the data on the clipboard after the application exits.
                Clipboard.SetDataObject(clipBoardData, true);
            }
            catch (Exception e)
	        {
                // Out-of-memory is rethrown; any other clipboard or conversion failure is only
                // traced, so the command silently does nothing.
                if (e is OutOfMemoryException) { throw; }

                Trace.TraceError("CopyToClipboard an exception occured {0}", e);
	        }
        }

        private void PasteFromClipboard()
        {
            IDataObject dataObject = null;
            string textValue = null;

            try
            {
                dataObject = Clipboard.GetDataObject();
                // Only Unicode text is read; other clipboard formats give null and end the paste.
                textValue = dataObject.GetData(DataFormats.UnicodeText) as string;
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException) { throw; }

                Trace.TraceError("PasteFromClipboard exception {0}", e);

                return;
            }

            // If some text was found on the clipboard we create colors from it
            if (textValue != null && _FromClipboardFormatTransformer != null)
            {
                try
                {
                    // Example: with 3 brushes in the palette and 5 parsed colors, indices 0 to 2
                    // get new brushes, colors 3 and 4 are dropped, and the changes flag is set.
                    // With 0 colors the flag stays as it was.
                    IList<Color> colorList = _FromClipboardFormatTransformer(textValue);

                    if (colorList != null)
                    {
                        for (int i = 0; i < colorList.Count; i++)
                        {
                            if (i < this._Data.Count)
                            {
                                this._Data[i] = new SolidColorBrush(colorList[i]);
                            }

                            _ChangesMade = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    if (e is OutOfMemoryException) { throw; }

                    Trace.TraceError("PasteFromClipboard exception {0}", e);
                }
            }
        }

        #endregion

        #region Event Handling

        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate being invoked.
            PropertyChangedEventHandler eh = this._PropertyChanged;
            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Explicit add and remove forward to the private event, which OnPropertyChanged raises.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add 
            {
                _PropertyChanged += value;
            }
            remove 
            {
                _PropertyChanged -= value;
            }
        }

        private event PropertyChangedEventHandler _PropertyChanged;

        #endregion
    }
}
