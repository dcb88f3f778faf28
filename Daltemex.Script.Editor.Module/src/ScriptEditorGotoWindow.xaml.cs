/*
 * Implements a modal dialog that moves the caret of a given SyntaxEditor to a line the user types.
 * The constructor requires the editor and pre-fills the text box with the caret's current line,
 * converted from a zero-based index to a one-based number. Each time the window is activated, the
 * range label is refreshed from the editor's current line count. OK validates the input against
 * that count before moving the caret and closing with DialogResult true. Cancel closes with false.
 */
namespace Daltemex.Script.Editor.Module
{
    using System;
    using System.ComponentModel;
    using System.Windows;

    using QuaneniaSoftware.Windows.Controls.SyntaxEditor;

    using Daltemex.Common;
    using Daltemex.Script.Editor.Module.Properties;

    /// <summary>
    /// Allows you to go to a specific line number.
    /// </summary>
    public partial class ScriptEditorGotoWindow 
        : Window, INotifyPropertyChanged
    {
        private SyntaxEditor _SyntaxEditor;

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
        /// SyntaxEditor object we will be performing an action on.
        /// </summary>
        public SyntaxEditor SyntaxEditor
        {
            get { return _SyntaxEditor; }
            // The setter is private, so the target editor is fixed once the constructor assigns
            // it.
            private set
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

        /// <summary>
        /// OnSyntaxEditorChanged
        /// </summary>
        protected void OnSyntaxEditorChanged()
        {
            if (this.SyntaxEditorChanged != null)
                this.SyntaxEditorChanged(this, new EventArgs());
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="syntaxEditor"></param>
        public ScriptEditorGotoWindow(SyntaxEditor syntaxEditor)
        {
            // Fails before any UI is created, so the window never exists without an editor.
            if (syntaxEditor == null) throw new ArgumentNullException("syntaxEditor");

            InitializeComponent();

            this.DataContext = this;

            SyntaxEditor = syntaxEditor;

            // The caret line is zero-based, so a caret on index 9 shows "10" in the box. SelectAll
            // lets the user type over it at once.
            _LineNumberTextBox.Text = (SyntaxEditor.Caret.Position.Line + 1).ToString();
            _LineNumberTextBox.SelectAll();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }


        /// <summary>
        /// Runs on every activation, so the shown range follows edits made while the dialog was in
        /// the background.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            if (SyntaxEditor != null)
                _LineNumberLabel.Content = String.Format(Properties.Resources.LineNumberRange, 1, SyntaxEditor.ActiveView.CurrentSnapshot.Lines.Count);
            else _LineNumberLabel.Content = String.Empty;
        }

        private void _CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void _OKButton_Click(object sender, RoutedEventArgs e)
        {
            Int32 lineNumber;
            // Non-numeric or overflowing text fails TryParse. The dialog then stays open with the
            // text selected for retyping.
            if (!Int32.TryParse(_LineNumberTextBox.Text, out lineNumber))
            {
                MessageBox.Show(Properties.Resources.InvalidLineNumber);
                _LineNumberTextBox.SelectAll();
                return;
            }
            else if (lineNumber <= 0 || lineNumber > SyntaxEditor.ActiveView.CurrentSnapshot.Lines.Count)
            {
                // Accepts only 1 through the current line count. In a 120-line document, both 0
                // and 121 are rejected here.
                MessageBox.Show(String.Format(Properties.Resources.LineNumberOutOfRange, 1, SyntaxEditor.ActiveView.CurrentSnapshot.Lines.Count));
                _LineNumberTextBox.SelectAll();
                return;
            }

            // Converts the accepted one-based number back to a zero-based line at column 0. For
            // example, 37 becomes position (36, 0).
            SyntaxEditor.Caret.Position = new QuaneniaSoftware.Text.TextPosition(lineNumber - 1, 0);

            // Setting DialogResult true is what tells the caller of ShowDialog that the caret was
            // moved.
            this.DialogResult = true;
            this.Close();
        }
    }
}
