using System;
using System.ComponentModel;
using System.Windows;
using QuaneniaSoftware.Text;
using Daltemex.Common;
using Daltemex.Script.Decorators;

namespace Daltemex.Script.Dialogs
{
    /// <summary>
    /// Interaction logic for ScriptPreviewWindow.xaml
    /// </summary>

    // The code behind for the PreViewWindow
    public partial class ScriptPreviewWindow : Window, INotifyPropertyChanged
    {
        #region Property Changed

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this,
                    new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Events

        public event EventHandler ScriptItemChanged;

        protected void OnScriptItemChanged()
        {
            if (ScriptItemChanged != null)
            {
                ScriptItemChanged(this, new EventArgs());
            }
        }

        #endregion

        private ScriptItemDecorator _ScriptItem;
        /// <summary>
        /// Setting this raises PropertyChanged for the bindings and then ScriptItemChanged. Both
        /// fire even when the same value is assigned again.
        /// </summary>
        public ScriptItemDecorator ScriptItem
        {
            get
            {
                return _ScriptItem;
            }

            set
            {
                _ScriptItem = value;

                OnPropertyChanged("ScriptItem");

                OnScriptItemChanged();
            }
        }

        // Constructor
        public ScriptPreviewWindow()
        {
            InitializeComponent();

            // Set the syntax editor's SyntaxLanguage
            _ScriptSyntaxEditor.Document.Language = new QuaneniaSoftware.Windows.ProductSamples.SyntaxEditorSamples.QuickStart.AdornmentsSquigglesIntro.CustomSyntaxLanguage();
            
            // Set this editor to read only since it will only be used to preview scripts
            _ScriptSyntaxEditor.Document.IsReadOnly = true;

            // The XAML binds to this window's own properties, so ScriptItem changes reach the view
            // through PropertyChanged.
            DataContext = this;
        }

        // When the iwindow is loaded perform certain tasks such as remove minimize maximize option 
        // and other decorations from the window's title bar
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }

        // When the Close button is clicked, close the window
        private void _CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // The button has IsCancel in the XAML, so Escape also lands here and closes the
            // window.
            Close();
        }
    }
}
