using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Globalization;
using System.Windows.Media;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// A view representing color composition.
    /// </summary>
    public partial class ColorComposeView : UserControl, IColorView
    {
        /// <summary>
        /// Create a new instance  of ColorComposeView.
        /// </summary>
        public ColorComposeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is the view model
        /// </summary>
        public IColorViewModel Model
        {
            get { return DataContext as IColorViewModel; }
            
            set { DataContext = value; }
        }

        /// <summary>
        /// Handle the key down events for the data bound text boxes.
        /// </summary>
        /// <param name="sender">The text box that raised the selected event</param>
        /// <param name="e">The context in which the key down event occurred</param>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // force an immediate update when enter is pressed
            if (e.Key == Key.Return)
            {
                UpdateBinding(sender as TextBox);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Update the bound value for specified text box
        /// </summary>
        /// <param name="textBox">The text box to be updated.</param>
        private void UpdateBinding(TextBox textBox)
        {
            BindingExpression expr = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
            expr.UpdateSource();
            // Pushes the text to the model, then rewrites it from the model, so "ff0000" is shown
            // back as "FFFF0000".
            expr.UpdateTarget();    // update any value converter logic immediately
        }

        /// <summary>
        /// Handle the lost keyboard focus events for the data bound text boxes.
        /// </summary>
        /// <param name="sender">The text box that raised the selected event</param>
        /// <param name="e">The context in which the lost keyboard focus event occurred</param>
        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            UpdateBinding(sender as TextBox);
        }

    }

    /// <summary>
    /// Support conversion between a hex value and proper XAML color value, e.g. FFFF0000 represents a Red datum.
    /// </summary>
    public sealed class ColorConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Convert the specified color to a string containing a hex value. 
        /// </summary>
        /// <param name="value">The color to be converted.</param>
        /// <param name="targetType">ignored</param>
        /// <param name="parameter">ignored</param>
        /// <param name="culture">ignored</param>
        /// <returns>A hex string made of two digit tokens, 'AARRGGBB'.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Color color = (Color)value;

            StringBuilder builder = new StringBuilder();
            // Each channel as two uppercase hex digits; opaque red gives "FFFF0000".
            builder.Append(color.A.ToString("X2"));
            builder.Append(color.R.ToString("X2"));
            builder.Append(color.G.ToString("X2"));
            builder.Append(color.B.ToString("X2"));
            return builder.ToString();
        }

        /// <summary>
        /// Convert the specified string to an instance of a Color.
        /// </summary>
        /// <param name="value">The string to be converted.</param>
        /// <param name="targetType">ignored</param>
        /// <param name="parameter">ignored</param>
        /// <param name="culture">ignored</param>
        /// <returns>An ARGB Color.  Returns DependencyProperty.UnsetValue when string is invalid. </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string stringValue = value as string;
            if (stringValue != null)
            {
                stringValue = stringValue.Trim();

                // 6 or 8-digit hex value
                if (stringValue.Length == 6)
                    return FromRGB(stringValue);
                else if (stringValue.Length == 8)
                    return FromARGB(stringValue);
            }
            return DependencyProperty.UnsetValue;   // no valid conversion is possible
        }

        /// <summary>
        /// Convert an ARGB hex string to a Color Structure
        /// </summary>
        /// <param name="stringValue">String value to convert</param>
        /// <returns>A Color Structure converted from the hex value.  
        /// Returns DependencyProperty.UnsetValue when string is invalid</returns>
        private object FromARGB(string stringValue)
        {
            byte alpha, red = 0, green = 0, blue = 0;
            // HexNumber allows surrounding whitespace, but the fixed 8 length means any space
            // makes a field fail.
            bool succeeded = byte.TryParse(stringValue.Substring(0, 2), NumberStyles.HexNumber, null, out alpha) &&
                byte.TryParse(stringValue.Substring(2, 2), NumberStyles.HexNumber, null, out red) &&
                byte.TryParse(stringValue.Substring(4, 2), NumberStyles.HexNumber, null, out green) &&
                byte.TryParse(stringValue.Substring(6, 2), NumberStyles.HexNumber, null, out blue);
            if (succeeded)
            {
                return Color.FromArgb((byte)alpha, (byte)red, (byte)green, (byte)blue);
            }
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Convert an RGB hex string to a Color Structure
        /// </summary>
        /// <param name="stringValue">String value to convert</param>
        /// <returns>A Color Structure converted from the hex value.                 
        /// Returns DependencyProperty.UnsetValue when string is invalid</returns>
        private object FromRGB(string stringValue)
        {
            byte red, green = 0, blue = 0;
            bool succeeded = byte.TryParse(stringValue.Substring(0, 2), NumberStyles.HexNumber, null, out red) &&
                byte.TryParse(stringValue.Substring(2, 2), NumberStyles.HexNumber, null, out green) &&
                byte.TryParse(stringValue.Substring(4, 2), NumberStyles.HexNumber, null, out blue);
            if (succeeded)
            {
                // FromRgb sets alpha to 255.
                return Color.FromRgb((byte)red, (byte)green, (byte)blue);
            }
            return DependencyProperty.UnsetValue;
        }
        #endregion
    }
}
