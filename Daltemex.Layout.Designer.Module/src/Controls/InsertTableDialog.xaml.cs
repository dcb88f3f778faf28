using System.Windows;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// Interaction logic forInsertTableDialog.xaml
    /// </summary>
    public partial class InsertTableDialog
    {
        #region Constructors

        static InsertTableDialog()
        {
            // Both sizes start at 15 until the user changes them.
            ColumnsProperty = DependencyProperty.Register("Columns", typeof(int), typeof(InsertTableDialog), new UIPropertyMetadata(15));
            // The TextBoxes update these on every keystroke; text that is not a number fails
            // conversion and leaves the last valid value.
            RowsProperty = DependencyProperty.Register("Rows", typeof(int), typeof(InsertTableDialog), new UIPropertyMetadata(15));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the number of columns to be included.
        /// </summary>
        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the number of rows to be included.
        /// </summary>
        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }

        #endregion

        #region Fields

        /// <summary>
        /// DependencyProperty for the <see cref="Columns"/> property.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty;

        /// <summary>
        /// DependencyProperty for the Rows property.
        /// </summary>
        public static readonly DependencyProperty RowsProperty;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a <see cref="InsertTableDialog"/> instance.
        /// </summary>
        public InsertTableDialog()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a modal dialog and makes ShowDialog return true; Cancel
            // returns false through IsCancel.
            this.DialogResult = true;
        }

        #endregion
    }
}
