/*
 * A WPF window that shows import progress. It tracks whichever IProgressOperationStepAndStage is
 * set as its data context and turns the progress bar red when that model raises a "HasErrors"
 * change. CloseUi and the close button both set DialogResult, which ends a ShowDialog call.
 */
namespace Daltemex.DataManager.Views
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    using global::Daltemex.Controls.Dialogs;

    /// <summary>
    /// Interaction logic for ImportWorkspaceProgress.xaml
    /// </summary>
    public partial class ImportWorkspaceProgress : Window, IImportWorkspaceProgressView
    {
        /// <summary>
        /// The model currently subscribed to, kept so its handler can be detached when the data
        /// context changes.
        /// </summary>
        IProgressOperationStepAndStage _Model;

        public ImportWorkspaceProgress()
        {
            InitializeComponent();
            this.DataContextChanged += ImportWorkspaceProgress_DataContextChanged;
        }

        #region IProgressDialogView
        public void CloseUi(bool status)
        {
            if (status)
                this.DialogResult = true;
            else
                this.DialogResult = false;
        }
        #endregion

        #region Event Handlers
        void ImportWorkspaceProgress_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A data context of any other type gives null, leaving no subscription.
            var m = e.NewValue as IProgressOperationStepAndStage;
            // Unsubscribe the old model first so a replaced model stops updating this window.
            if (_Model != null)
            {
                _Model.PropertyChanged -= _Model_PropertyChanged;
            }
            _Model = m;
            if (_Model != null)
            {
                _Model.PropertyChanged += _Model_PropertyChanged;
            }

        }
        #endregion

        private void _Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the property name is checked, not its value, so the bar stays red once set.
            if (e.PropertyName == "HasErrors")
            {
                progressBar.Foreground = System.Windows.Media.Brushes.Red;
            }
        }

        private void _ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
