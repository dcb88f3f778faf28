/*
 * A modal window that builds a player ID from a prefix, a digit count and a starting number, with
 * a live preview in _PreviewPlayerID. Each change handler revalidates its input and rebuilds the
 * preview through GeneratePreviewText, which also switches the OK button on or off. The prefix
 * must not be blank, must have no leading or trailing whitespace, and must be at most 128
 * characters. The digit count is held between 1 and 5. OK closes the window with DialogResult true
 * so the caller can read the values.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.SystemManager
{
    /// <summary>
    /// Interaction logic for PlayerIDGenerate.xaml
    /// </summary>
    public partial class DialogPlayerIDGenerate : Window, INotifyPropertyChanged
    {
        #region Dependency Properties

        public static readonly DependencyProperty PrefixPlayerIDProperty = DependencyProperty.Register("PrefixPlayerID", typeof(string), typeof(DialogPlayerIDGenerate), new UIPropertyMetadata(string.Empty));

        public string PrefixPlayerID
        {
            get
            {
                return (string)GetValue(PrefixPlayerIDProperty);
            }

            set
            {
                SetValue(PrefixPlayerIDProperty, value);
            }
        }

        #endregion //Dependency Properties

        #region Constants

        const int MIN_PLAYERID = 0;
        /// <summary>
        /// Upper bound on the prefix length, enforced by Validate.
        /// </summary>
        const int MAX_PLAYERID = 128;

        #endregion //Constants

        #region Constructors

        public DialogPlayerIDGenerate()
        {
            if (Application.Current.MainWindow != null)
            {
                Owner = Application.Current.MainWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            DataContext = this;
            InitializeComponent();
        }

        #endregion //Constructors

        #region Methods

        private string GeneratePreviewText()
        {
            var newPlayerIDName = "";

            // Returns an empty preview until both spin controls exist.
            if (_SpinNumberOfDigits != null && _SpinStartingNumber != null)
            {
                var iDigits = _SpinStartingNumber.ToString().Length;
                var iMaxdigits = Int32.Parse(_SpinNumberOfDigits.ToString());

                // A starting number with more digits than allowed cannot be padded, so OK is
                // disabled and the preview stays empty.
                if (iDigits > iMaxdigits)
                {
                    _OkButton.IsEnabled = false;
                    return newPlayerIDName;
                }

                if (_OkButton != null)
                {
                    _OkButton.IsEnabled = true;
                }

                var zeros = "";

                // Left-pads with zeros up to the digit count. With 4 digits and a starting number
                // that reads as 7 (one character), three zeros are added.
                if (iDigits < iMaxdigits)
                {
                    for (var i = 0; i < iMaxdigits - iDigits; i++)
                    {
                        zeros = zeros + "0";
                    }
                }

                // Continuing that example, the prefix "AB" gives "AB-0007".
                newPlayerIDName = String.Format("{0}-{1}{2}", _PrefixPlayerID.Text, zeros, _SpinStartingNumber);
            }

            return newPlayerIDName;
        }

        #endregion //Methods

        #region User Defined Methods

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _PrefixPlayerID.Focus();
            _PreviewPlayerID.Text = string.Empty;
        }

        private void _OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void _PrefixPlayerID_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An invalid prefix disables OK and blanks the preview; with a valid prefix,
            // GeneratePreviewText sets the OK state.
            var result = Validate(_PrefixPlayerID.Text);
            _OkButton.IsEnabled = result;
            _PreviewPlayerID.Text = result ? GeneratePreviewText() : string.Empty;
        }

        private void _SpinNumberOfDigits_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            var result = Convert.ToInt32(e.NewValue);
            var valid = Validate(_PrefixPlayerID.Text);
            // Only 1 to 5 digits are accepted; a null value converts to 0 and is rejected.
            var rangeAllowed = !((result <= 0) || (result > 5));

            _PreviewPlayerID.Text = rangeAllowed && valid ? GeneratePreviewText() : string.Empty;

            if (!rangeAllowed)
            {
                if (e.OldValue != null)
                {
                    // Setting the old value back raises this handler again with an in-range value,
                    // which rebuilds the preview.
                    _SpinNumberOfDigits.Value = e.OldValue;
                }
            }
        }

        private void _SpinStartingNumber_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            _PreviewPlayerID.Text = "";
            // Rebuilds the preview from the current prefix, digit count and starting number.
            _PreviewPlayerID.Text = GeneratePreviewText();
        }

        #endregion //User Defined Methods

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnNotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion //Events

        #region Private

        private bool Validate(string text)
        {
            // IsNullOrWhiteSpace is tested first, so the character checks at 0 and Length - 1 only
            // run on a non-empty string. For example, " AB" fails and "AB" passes.
            var result = string.IsNullOrWhiteSpace(text) || char.IsWhiteSpace(text, 0) || char.IsWhiteSpace(text, text.Length - 1) || (text.Length < 0) || (text.Length > MAX_PLAYERID);

            return !result;
        }

        #endregion //Private
    }
}
