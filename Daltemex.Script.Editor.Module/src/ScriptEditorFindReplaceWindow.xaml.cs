/*
 * Provides a window for the editor's find or replace controls. It exposes the target SyntaxEditor
 * and an EditorSearchMode as bindable properties. The window is its own DataContext, so XAML
 * bindings read both properties directly and are notified whenever either one is set. Pressing
 * Escape anywhere in the window closes it.
 */
namespace Daltemex.Script.Editor.Module
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    using QuaneniaSoftware.Windows.Controls.SyntaxEditor;
    using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives;

    /// <summary>
    /// Window to show find or replace controls.
    /// </summary>
    public partial class ScriptEditorFindReplaceWindow 
        : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The editor the find and replace controls operate on. It can be changed at any time
        /// through the public setter.
        /// </summary>
        private SyntaxEditor _SyntaxEditor;
        /// <summary>
        /// The current search mode, which the XAML can bind to in order to switch between find and
        /// replace.
        /// </summary>
        private EditorSearchMode _Mode;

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
        /// SyntaxEditor
        /// </summary>
        public SyntaxEditor SyntaxEditor
        {
            get { return _SyntaxEditor; }
            // Raises PropertyChanged and then SyntaxEditorChanged on every assignment, even when
            // the value is the same or null.
            set
            {
                _SyntaxEditor = value;
                this.OnPropertyChanged("SyntaxEditor");
                this.OnSyntaxEditorChanged();
            }
        }

        /// <summary>
        /// SyntaxEditorChanged
        /// </summary>
        public event EventHandler SyntaxEditorChanged;

        protected void OnSyntaxEditorChanged()
        {
            if (this.SyntaxEditorChanged != null)
                this.SyntaxEditorChanged(this, new EventArgs());
        }

        /// <summary>
        /// Setting Mode raises PropertyChanged("Mode") and then ModeChanged, without checking
        /// whether the value actually changed.
        /// </summary>
        public EditorSearchMode Mode
        {
            get { return _Mode; }
            set
            {
                _Mode = value;
                this.OnPropertyChanged("Mode");
                this.OnModeChanged();
            }
        }

        /// <summary>
        /// ModeChanged
        /// </summary>
        public event EventHandler ModeChanged;

        protected void OnModeChanged()
        {
            if (ModeChanged != null)
            {
                ModeChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScriptEditorFindReplaceWindow()
        {
            InitializeComponent();

            // The window binds to itself, so SyntaxEditor and Mode are reachable from XAML without
            // a separate view model.
            this.DataContext = this;
        }


        /// <summary>
        /// Runs in the tunnelling preview phase, so Escape closes the window before any child
        /// control can consume the key.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Marking the event handled keeps Escape from reaching controls inside the window
                // while it closes.
                e.Handled = true;
                this.Close();
            }
        }
    }
}
