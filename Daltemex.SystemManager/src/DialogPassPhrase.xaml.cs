/*
 * A modal window that collects a pass phrase and its comments through two string dependency
 * properties on the window itself. The caller passes in the existing pass phrases and the action
 * being carried out. When OK is pressed in Add mode, the entered phrase is checked against that
 * list, and a match shows a message and keeps the window open. In every other case DialogResult
 * becomes true, and the caller reads PassPhrase and Comments.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Daltemex.SystemManager
{
    /// <summary>
    ///     Interaction logic for DialogPassPhrase.xaml
    /// </summary>
    public partial class DialogPassPhrase : Window, INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Decides whether OK checks for duplicates; only Add does.
        /// </summary>
        private PassPhraseAction _PassPhraseAction;
        /// <summary>
        /// Phrases already present, searched for an exact match when adding.
        /// </summary>
        private List<PassPhraseData> _PassPhrases;

        #endregion Members

        #region Dependency Properties

        /// <summary>
        /// Defaults to an empty string, so an untouched field reads as "" rather than null.
        /// </summary>
        public static readonly DependencyProperty CommentsProperty = DependencyProperty.Register("Comments", typeof(string), typeof(DialogPassPhrase), new UIPropertyMetadata(string.Empty));

        public string Comments
        {
            get { return (string)GetValue(CommentsProperty); }
            set { SetValue(CommentsProperty, value); }
        }

        public static readonly DependencyProperty PassPhraseProperty = DependencyProperty.Register("PassPhrase", typeof(string), typeof(DialogPassPhrase), new UIPropertyMetadata(string.Empty));

        public string PassPhrase
        {
            get { return (string)GetValue(PassPhraseProperty); }
            set { SetValue(PassPhraseProperty, value); }
        }

        #endregion Dependency Properties

        #region Constructors

        public DialogPassPhrase(List<PassPhraseData> passPhrases, PassPhraseAction passPhraseAction)
        {
            // Owner and centering are set only when a main window exists; otherwise the window
            // keeps its default placement.
            if (Application.Current.MainWindow != null)
            {
                Owner = Application.Current.MainWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            // Set before InitializeComponent so the XAML bindings resolve against this window's
            // properties as they are created.
            DataContext = this;

            InitializeComponent();
            _PassPhrases = passPhrases;
            _PassPhraseAction = passPhraseAction;
        }
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion Events

        #region Event Handlers

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (_PassPhraseAction == PassPhraseAction.Add)
            {
                // string.Equals is ordinal and case-sensitive, so "Abc" and "abc" do not count as
                // duplicates.
                if (_PassPhrases.Any(p => p.PassPhrase.Equals(PassPhrase)))
                {
                    MessageBox.Show(Properties.Resources.PassPhraseDuplicate, Properties.Resources.PassPhraseDuplicateTitle, MessageBoxButton.OK);
                    // Returning without setting DialogResult leaves the dialog open for
                    // correction.
                    return;
                }
                DialogResult = true;
            }
            else
            {
                DialogResult = true;
            }
        }

        private void OnNotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _PassPhrase.Focus();

            // Selecting prefilled text means typing replaces the phrase instead of appending to
            // it.
            if (!string.IsNullOrEmpty(_PassPhrase.Text))
            {
                _PassPhrase.SelectAll();
            }
        }
        #endregion Event Handlers

        private void _PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }
    }
}
