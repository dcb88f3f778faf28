/*
 * Hosts a syntax editor for scripts and keeps a validation message grid in step with the editor
 * text. A reactive pipeline built in the constructor watches text changes, waits for typing to
 * pause and runs the IronPython validator. It then pushes the resulting messages to the grid on
 * the UI thread. A second subscription goes the other way: when the grid asks to navigate to a
 * line, the editor selection moves to the start of that line. Both subscriptions stay alive until
 * Dispose(true) is called. The remaining methods act on the editor's active view: inserting
 * assembly reference statements and commenting or uncommenting the selection.
 */
namespace Daltemex.Script.Editor.Module
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Reflection;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using QuaneniaSoftware.Text;
    using QuaneniaSoftware.Text.Implementation;
    using QuaneniaSoftware.Windows.Controls.SyntaxEditor;
    using QuaneniaSoftware.Windows.ProductSamples.SyntaxEditorSamples.QuickStart.AdornmentsSquigglesIntro;

    using Daltemex.Script.Execution.Validation;

    /// <summary>
    /// Script editor.
    /// </summary>
    public partial class ScriptEditorControl 
        : UserControl, INotifyPropertyChanged, IDisposable
    {
        private IObservable<ValidationMessage[]> _TextChangedObservable;
        /// <summary>
        /// Keeps the grid updated. Disposing it detaches the DocumentTextChanged handler that
        /// FromEventPattern added.
        /// </summary>
        private IDisposable _TextChangedObserver;
        /// <summary>
        /// Subscription to navigation requests from the validation grid. It is released in
        /// Dispose(true).
        /// </summary>
        private IDisposable _RequestNavigateToLineObserver;

        private ScriptItem _ScriptItem;
        private bool _Disposed;

        /// <summary>
        /// PropertyChanged event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Script item to edit.
        /// </summary>
        public ScriptItem ScriptItem
        {
            get { return _ScriptItem; }
            // Raises PropertyChanged first and then ScriptItemChanged, on every assignment, even
            // when the same item is set again.
            set
            {
                _ScriptItem = value;
                this.OnPropertyChanged("ScriptItem");
                this.OnScriptItemChanged();
            }
        }

        /// <summary>
        /// ScriptItemChanged event.
        /// </summary>
        public event EventHandler ScriptItemChanged;

        /// <summary>
        /// OnScriptItemChanged
        /// </summary>
        protected void OnScriptItemChanged()
        {
            if (ScriptItemChanged != null)
            {
                ScriptItemChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// ScriptEditorSettings
        /// </summary>
        public ScriptEditorSettings ScriptEditorSettings
        {
            // Always returns the shared singleton, so every editor control reads and binds to the
            // same settings object.
            get { return ScriptEditorSettings.Instance; }
        }

        /// <summary>
        /// Max script zoom value.
        /// </summary>
        public double MaxScriptZoomValue
        {
            // The zoom range comes straight from the editor control, so bindings see the editor's
            // own limits rather than values stored here.
            get { return _ScriptSyntaxEditor.MaxZoomLevel; }
        }

        /// <summary>
        /// Min script zoom value.
        /// </summary>
        public double MinScriptZoomValue
        {
            get { return _ScriptSyntaxEditor.MinZoomLevel; }
        }

        /// <summary>
        /// There is no backing field and no PropertyChanged for this property. Zoom changes made
        /// inside the editor are not reported through this property.
        /// </summary>
        public double ScriptZoom
        {
            get { return _ScriptSyntaxEditor.ZoomLevel; }
            set { _ScriptSyntaxEditor.ZoomLevel = value; }
        }


        /// <summary>
        /// Class constructor.
        /// </summary>
        public ScriptEditorControl()
        {
            InitializeComponent();

            // The language must be set before any text is validated or commented, because Comment
            // and Uncomment look up ILineCommenter from it.
            _ScriptSyntaxEditor.Document.Language = new CustomSyntaxLanguage();

            // The control binds to itself, so XAML bindings resolve against the properties
            // declared here.
            this.DataContext = this;

            // Each edit emits the full document text. DistinctUntilChanged drops edits that leave
            // the text the same. Throttle then emits only after 1000 ms with no further change.
            // Typing "a", "ab" and "abc" within a second sends only "abc" to the validator, one
            // second after the last key.
            _TextChangedObservable =
                Observable.FromEventPattern<EditorSnapshotChangedEventArgs>(
                    h => _ScriptSyntaxEditor.DocumentTextChanged += h,
                    h => _ScriptSyntaxEditor.DocumentTextChanged -= h)
                    .Select(ev => ((SyntaxEditor)ev.Sender).Document.CurrentSnapshot.Text)
                    .DistinctUntilChanged()
                    .Throttle(TimeSpan.FromMilliseconds(1000))
                    .Select(scriptText =>
                    {
                        try
                        {
                            // Any exception from the validator becomes an empty message array.
                            // Without this, the error would end the sequence and validation would
                            // stop for the rest of the control's life.
                            return IronPythonScriptValidator.GetAllErrors(scriptText);
                        }
                        catch (Exception)
                        {
                            return new ValidationMessage[0];
                        }
                    })
                    .ObserveOnDispatcher();

            // Throttle emits on a background scheduler, so the ObserveOnDispatcher at the end of
            // the pipeline is what allows this assignment to touch the grid on the UI thread.
            _TextChangedObserver =
                _TextChangedObservable
                .Subscribe(validationMessages => _ValidationMessageGrid.ValidationMessages = validationMessages);

            _RequestNavigateToLineObserver =
                _ValidationMessageGrid.RequestNavigateToLineObservable
                .ObserveOnDispatcher()
                .Subscribe(lineNumber =>
                {
                    // Converts the grid's line number to the editor's zero-based line index. For
                    // example, 5 becomes 4, matching the +1/-1 used in the goto window.
                    lineNumber--;

                    // Selects an empty range at column 0 of that line. Any exception, such as a
                    // line beyond the end of the document, is swallowed and the selection is left
                    // as it was.
                    try { _ScriptSyntaxEditor.ActiveView.Selection.SelectRange(new TextPositionRange(lineNumber, 0, lineNumber, 0)); }
                    catch { }
                });
        }


        /// <summary>
        /// Finalizer.
        /// </summary>
        ~ScriptEditorControl()
        { this.Dispose(false); }


        /// <summary>
        /// Dispose object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose object.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Managed subscriptions are released only when disposing is true. The finalizer path
            // touches nothing, because the observers may already have been finalized by then.
            if (!_Disposed)
            {
                if (disposing)
                {
                    _TextChangedObserver.Dispose();
                    _RequestNavigateToLineObserver.Dispose();
                }
            }
            // Set on every call, so a second Dispose does not dispose the subscriptions again.
            _Disposed = true;
        }

        /// <summary>
        /// AddReferenceToScript
        /// </summary>
        public void AddReferenceToScript()
        {
            try
            {
                // Remembers the focused element before the modal dialog takes focus, so focus can
                // be restored afterwards whether the dialog was accepted or cancelled.
                var lastFocusedElement = Keyboard.FocusedElement;

                var dialog = new AddReferenceWindow();
                dialog.Owner = Window.GetWindow(this);
                // ShowDialog returns bool?, and a null result is treated the same as cancel.
                if ((dialog.ShowDialog() ?? false) == true)
                {
                    var stringBuilder = new StringBuilder();
                    foreach (AssemblyName selectedAssembly in dialog.SelectedAssemblies)
                    {
                        // Produces one line per selected assembly. Selecting System.Xml and
                        // System.Data yields two clr.AddReference lines, in selection order.
                        var referenceStatement = String.Format(@"clr.AddReference(""{0}"")", selectedAssembly.Name);
                        stringBuilder.AppendLine(referenceStatement);
                    }

                    // The generated lines replace the current selection, or are inserted at the
                    // caret if nothing is selected, as a single custom text change. If no
                    // assemblies were selected, the selection is replaced with empty text.
                    _ScriptSyntaxEditor.ActiveView.ReplaceSelectedText(TextChangeTypes.Custom, stringBuilder.ToString());
                }

                Keyboard.Focus(lastFocusedElement);   
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Comment.
        /// </summary>
        public void Comment()
        {
            // Asks the document's language for a line commenter. If the language supplies none,
            // the call does nothing.
            ILineCommenter lineCommenter = _ScriptSyntaxEditor.Document.Language.GetService<ILineCommenter>();
            if (lineCommenter != null)
            {
                // Passes the whole selection range, so the commenter works on every line the
                // selection touches.
                lineCommenter.Comment(_ScriptSyntaxEditor.ActiveView.Selection.SnapshotRange, new TextChangeOptions());
            }
        }

        /// <summary>
        /// Uncomment.
        /// </summary>
        public void Uncomment()
        {
            // Uses the same lookup as Comment. Uncomment is likewise a no-op when no
            // ILineCommenter is available.
            ILineCommenter lineCommenter = _ScriptSyntaxEditor.Document.Language.GetService<ILineCommenter>();
            if (lineCommenter != null)
            {
                lineCommenter.Uncomment(_ScriptSyntaxEditor.ActiveView.Selection.SnapshotRange, new TextChangeOptions());
            }
        }
    }
}
