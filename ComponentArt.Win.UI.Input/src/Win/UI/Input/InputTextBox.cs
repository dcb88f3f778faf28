/*
 * Extends the WPF TextBox so that it reports key presses through its own events and checks each
 * key against a restriction mode. PreviewKeyDown clears the stored key and runs the private
 * OnKeyDown, which does three things. It raises a copy, cut or paste operation for Ctrl with V, C
 * or X. It reports editing and navigation keys at once. It records any other key only when the
 * Restrict mode and the AllowDecimal and AllowMinusSign flags accept it. The bubbling KeyDown
 * handler then raises InputTextBoxKeyPress for whatever key was recorded. The handlers are
 * attached only in OnApplyTemplate, so no keys are reported before a template is applied.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System;
using System.Windows.Input;
using System.ComponentModel;

namespace ComponentArt.Win.UI.Input
{
    /// <summary>
    /// Represents the InputTextBox control, which inherits from the System.Windows.Controls.TextBox control 
    /// and is generally used to specify which characters can be entered.
    /// </summary>
    public class InputTextBox : System.Windows.Controls.TextBox, INotifyPropertyChanged, IControl, IDisposable
    {
        #region Constants

        private const string Part_LayoutRoot = "LayoutRoot";

        private const int CharOffset = 32;

        #endregion

        #region Fields

        internal Grid _layoutRoot;
        private bool _inputDisabled = false;
        /// <summary>
        /// Holds the key recorded by OnInputTextBoxKeyPress until the key-press event is raised. A
        /// key that the restriction rejects does not overwrite it; PreviewKeyDown clears it to
        /// Key.None first, so no earlier key stays here.
        /// </summary>
        private Key _realKey;
        #endregion

        #region Properties

        /// <summary>
        /// Identifies the <see cref="P:InputTextBox.Theme" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.Register("Theme", typeof(Theme), typeof(InputTextBox), new PropertyMetadata(new PropertyChangedCallback(OnThemePropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="P:InputTextBox.Restrict" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty RestrictProperty =
            DependencyProperty.Register("Restrict", typeof(InputTextBoxRestrictions), typeof(InputTextBox), new PropertyMetadata(new PropertyChangedCallback(OnRestrictPropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="P:InputTextBox.AllowDecimal" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowDecimalProperty =
            DependencyProperty.Register("AllowDecimal", typeof(bool), typeof(InputTextBox), new PropertyMetadata(true, new PropertyChangedCallback(OnAllowDecimalPropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="P:InputTextBox.AllowMinusSign" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowMinusSignProperty =
            DependencyProperty.Register("AllowMinusSign", typeof(bool), typeof(InputTextBox), new PropertyMetadata(true, new PropertyChangedCallback(OnAllowMinusSignPropertyChanged)));
        

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Occurs when the value of a property of this control has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="E:PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raises PropertyChanged only when a handler is attached. The AllowDecimal and
            // AllowMinusSign change callbacks call this with their own property names.
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Events

        /// <summary>
        /// Handler shape for InputTextBoxKeyPress; the arguments carry the key read from _realKey
        /// at the moment the event is raised.
        /// </summary>
        public delegate void InputTextBoxKeyPressEventHandler(Object sender, InputTextBoxKeyPressEventArgs mtbkea);

        public event InputTextBoxKeyPressEventHandler InputTextBoxKeyPress;
        
        /// <summary>
        /// Only stores the key and raises nothing. The event goes out later through
        /// OnInputTextBoxRealKeyPress, either straight away from OnKeyDown for editing and
        /// navigation keys or when the KeyDown handler runs.
        /// </summary>
        internal virtual void OnInputTextBoxKeyPress(System.Windows.Input.Key key)
        {
            _realKey = key;
        }

        internal virtual void OnInputTextBoxRealKeyPress(bool fire)
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot leave a null to invoke.
            InputTextBoxKeyPressEventHandler inputTextBoxKeyPress = this.InputTextBoxKeyPress;
            InputTextBoxKeyPressEventArgs itbkpea = new InputTextBoxKeyPressEventArgs(_realKey);
            if (inputTextBoxKeyPress != null)
                inputTextBoxKeyPress(this, itbkpea);
        }

        /// <summary>
        /// InputTextBoxKeyOperation event (used to support copy/paste/cut functionality)
        /// </summary>
        public delegate void InputTextBoxKeyOperationEventHandler(Object sender, InputTextBoxOperationEventArgs itboea);
        
        /// <summary>
        /// Occurs when a copy, cut or paste key combination is pressed.
        /// </summary>
        public event InputTextBoxKeyOperationEventHandler InputTextBoxKeyOperation;

        /// <summary>
        /// Called from OnKeyDown for Ctrl+V, Ctrl+X and Ctrl+C. It copies the delegate to a local
        /// before the null check for the same reason as the key-press path.
        /// </summary>
        internal virtual void OnInputTextBoxKeyOperation(InputTextBoxOperation itbo)
        {
                InputTextBoxKeyOperationEventHandler keyOperation = this.InputTextBoxKeyOperation;
                InputTextBoxOperationEventArgs itboea = new InputTextBoxOperationEventArgs(itbo);
                if (keyOperation != null)
                    keyOperation(this, itboea);
        }
        #endregion
        static InputTextBox()
        {
            // Overrides the default style key so WPF looks up the default style keyed by
            // InputTextBox instead of falling back to the TextBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (InputTextBox),
                                                     new FrameworkPropertyMetadata(typeof (InputTextBox)));
        }

        /// <summary>
        /// Instantiates a new instance of InputTextBox, which sets the Restrict field to
        /// Restrict.All such that all characters are allowed to be entered.
        /// </summary>
        public InputTextBox()
        {
            // Restrict is set here and not in the property metadata, so each new control starts in
            // the All mode, where OnKeyDown records every key that is not Key.None.
            Restrict = InputTextBoxRestrictions.All;
        }

        ///<summary>IDisposable.Dispose implementation</summary>
        public void Dispose()
        {
        }

        #region Theme property

        /// <summary>
        /// Gets or sets the theme.
        /// </summary>
        /// <value>The theme.</value>
        public Theme Theme
        {
            get { return (Theme)GetValue(ThemeProperty); }
            set { SetValue(ThemeProperty, value); }
        }

        private static void OnThemePropertyChanged(DependencyObject dpObj, DependencyPropertyChangedEventArgs change)
        {
            InputTextBox btn = dpObj as InputTextBox;

            if (btn != null)
            {
                Theme theme = (Theme)change.NewValue;
                // A themed style is applied only when the new theme has a Source; with a null
                // Source the control keeps its current Style.
                if (theme.Source != null)
                {
                    btn.Style = (Style)Theming.GetResource(theme, typeof(InputTextBox));
                }
            }
        }
        #endregion

        #region IControl Members

        void IControl.TreatAsUnlicensed()
        {
        }
        #endregion

        #region NumericTextBox Specific
        private void InputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            char[] chars = this.Text.ToCharArray();
            if (chars.Length > 0)
            {
                string s = chars[chars.Length - 1].ToString();
            }                
        }

        internal char GetKeyChar(Key k)
        {
            char c = '\0';
            bool isShiftKeyPressed = (Keyboard.Modifiers == ModifierKeys.Shift);
            return c;
        }

        #endregion
        #region Key handling

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each handler is removed before it is added, so a template that is applied again does
            // not attach the same handler twice and report each key more than once.
            this.TextChanged -= InputTextBox_TextChanged;
            this.TextChanged += InputTextBox_TextChanged;

            this.PreviewKeyDown -= InputTextBox_PreviewKeyDown;
            this.PreviewKeyDown += InputTextBox_PreviewKeyDown;
            this.KeyDown -= InputTextBox_KeyDown;
            this.KeyDown += InputTextBox_KeyDown;
        }
        
        /// <summary>
        /// Raises the event for the key _realKey holds when KeyDown arrives, unless the key was
        /// rejected and _realKey is still Key.None. If KeyDown also reaches the control after
        /// PreviewKeyDown, a Back press is reported twice.
        /// </summary>
        private void InputTextBox_KeyDown(object sender, KeyEventArgs e)
        {
                if (_realKey != Key.None)
                    OnInputTextBoxRealKeyPress(true);
        }

        private void InputTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Clearing first means a key that OnKeyDown rejects leaves Key.None behind, so the
            // later KeyDown handler raises nothing for it.
            _realKey = Key.None;
            OnKeyDown(e);
        }

        private void OnKeyDown(KeyEventArgs e)
        {
            // V, C and X are checked before the main switch. The modifiers must be exactly
            // Control, so Ctrl+Shift+V raises no operation. These keys still go on into the
            // switch: under All, Ctrl+V raises Paste here, then records Key.V, which KeyDown later
            // reports as a key press.
            if (e.Key == Key.V || e.Key == Key.C || e.Key == Key.X)
                {
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        if (e.Key == Key.V)
                            OnInputTextBoxKeyOperation(InputTextBoxOperation.Paste);
                        else if (e.Key == Key.X)
                            OnInputTextBoxKeyOperation(InputTextBoxOperation.Cut);
                        else if (e.Key == Key.C)
                            OnInputTextBoxKeyOperation(InputTextBoxOperation.Copy);
                    }
                }

            // Editing and navigation keys are recorded and reported at once, without waiting for
            // KeyDown, and each of them sets _inputDisabled.
            switch (e.Key)
            {
                case Key.Back:
                    {
                        _inputDisabled = true;
                        OnInputTextBoxKeyPress(Key.Back);
                        OnInputTextBoxRealKeyPress(true);
                        break;
                    }
                case Key.Delete:
                    {
                        _inputDisabled = true;
                        OnInputTextBoxKeyPress(Key.Delete);
                        OnInputTextBoxRealKeyPress(false);
                        break;
                    }
                case Key.Return:
                    {
                        _inputDisabled = true;
                        OnInputTextBoxKeyPress(Key.Return);
                        OnInputTextBoxRealKeyPress(false);
                        break;
                    }
                case Key.Escape:
                    {
                        _inputDisabled = true;
                        OnInputTextBoxKeyPress(Key.Escape);
                        OnInputTextBoxRealKeyPress(false);
                        break;
                    }
                case Key.Up:
                    {
                        _inputDisabled = true;
                        OnInputTextBoxKeyPress(Key.Up);
                        OnInputTextBoxRealKeyPress(false);
                        break;
                    }
                case Key.Down:
                    {
                        _inputDisabled = true;
                        OnInputTextBoxKeyPress(Key.Down);
                        OnInputTextBoxRealKeyPress(false);
                        break;
                    }
                case Key.Left:
                    {
                        _inputDisabled = true;
                        OnInputTextBoxKeyPress(Key.Left);
                        OnInputTextBoxRealKeyPress(false);
                        break;
                    }
                case Key.Right:
                    {
                        _inputDisabled = true;
                        OnInputTextBoxKeyPress(Key.Right);
                        OnInputTextBoxRealKeyPress(false);
                        break;
                    }
                case Key.PageUp:
                    {
                        _inputDisabled = true;
                        // Key.Prior is the same enum value as Key.PageUp, so the event still
                        // carries the key that was pressed. Key.Next below likewise equals
                        // Key.PageDown.
                        OnInputTextBoxKeyPress(Key.Prior); 
                        OnInputTextBoxRealKeyPress(false);
                        break;
                    }
                case Key.PageDown:
                    {
                        _inputDisabled = true;
                        OnInputTextBoxKeyPress(Key.Next);
                        OnInputTextBoxRealKeyPress(false);
                        break;
                    }
                default:
                    {
                        // FilterOutNonKeys returns its argument unchanged, so only a key that
                        // already equals Key.None stops here.
                        Key k = FilterOutNonKeys(e.Key);
                        if (k == Key.None) return;
                        else
                        {
                            // Only keys that the Restrict mode accepts are recorded, and a
                            // rejected key leaves _realKey at Key.None. This decides only what the
                            // key-press event reports; e.Handled is not set anywhere in this
                            // method.
                            switch (Restrict)
                            {                                
                                case InputTextBoxRestrictions.All:
                                    {
                                        OnInputTextBoxKeyPress(FilterOutNonKeys(e.Key));
                                        break;
                                    }
                                case InputTextBoxRestrictions.Alpha:
                                    {
                                        // Letters are tested as a numeric range of the Key enum, A
                                        // through Z inclusive; "greater than A - 1" is the same as
                                        // "at least A".
                                        if (((int)k > (int)Key.A - 1) && ((int)k <= (int)Key.Z))
                                        {
                                            if (k == Key.Space) return;
                                            else OnInputTextBoxKeyPress(k);
                                        }
                                        break;
                                    }
                                case InputTextBoxRestrictions.AlphaNumeric:
                                    {
                                        // Accepts letters, Space, the top-row digits D0 to D9 and
                                        // the keypad digits NumPad0 to NumPad9. The keypad Decimal
                                        // and Subtract keys count only when their flags are true.
                                        // The main-row period and minus keys are OemPeriod and
                                        // OemMinus, which none of these tests include.
                                        if ((((int)k > (int)Key.A - 1) && (((int)k <= (int)Key.Z)))
                                         || k == Key.Space  // space
                                         || (((int)k > (int)Key.D0-1) && (((int)k <= (int)Key.D9))) // Numbers
                                         || (((int)k > (int)Key.NumPad0 - 1) && (((int)k <= (int)Key.NumPad9))) // Numbers
                                            || ((k == Key.Decimal) && (AllowDecimal == true))
                                            || ((k == Key.Subtract) && (AllowMinusSign == true))
                                            )
                                        OnInputTextBoxKeyPress(k);
                                        break;
                                    }
                                case InputTextBoxRestrictions.Numeric:
                                    {
                                        // Uses the same digit and keypad tests, without letters or
                                        // Space. Example with Restrict set to Numeric: NumPad5
                                        // lies in NumPad0..NumPad9, so it is recorded and KeyDown
                                        // reports it. Key A is outside every range, so _realKey
                                        // stays Key.None and no key-press event is raised. Decimal
                                        // is dropped in the same way while AllowDecimal is false.
                                        if (   ((int)k > (int)Key.D0-1) && (((int)k <= (int)Key.D9)) // Numbers  
                                         || (((int)k > (int)Key.NumPad0 - 1) && (((int)k <= (int)Key.NumPad9))) // Numbers 
                                            || ((k == Key.Decimal) && (AllowDecimal == true)) // Decimal or .
                                            || ((k == Key.Subtract) && (AllowMinusSign == true)) // minus sign -
                                            )
                                        OnInputTextBoxKeyPress(k);
                                        break;
                                    }
                            }
                        }
                        break;
                    }
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }

        private Key FilterOutNonKeys(Key k)
        {
            Key r;
            r = k;
            return r;
        }

        /// <summary>
        /// Gets or sets the input restrictions for this textbox. For example, setting Restriction.Numeric disables any characters that are not numbers.
        /// </summary>
        /// <value>The restriction.</value>
        public InputTextBoxRestrictions Restrict
        {
            get { return (InputTextBoxRestrictions)GetValue(RestrictProperty); }
            set { SetValue(RestrictProperty, value); }
        }

        private static void OnRestrictPropertyChanged(DependencyObject dpObj, DependencyPropertyChangedEventArgs change)
        {
            InputTextBox btn = dpObj as InputTextBox;
        }

        /// <summary>
        /// Gets or sets whether to allow the decimal point.
        /// </summary>
        public bool AllowDecimal
        {
            get { return (bool)GetValue(AllowDecimalProperty); }
            set { SetValue(AllowDecimalProperty, value); }
        }

        private static void OnAllowDecimalPropertyChanged(DependencyObject dpObj, DependencyPropertyChangedEventArgs change)
        {
            InputTextBox btn = dpObj as InputTextBox;
            if (btn != null)
            {
                // Forwards the dependency property change to PropertyChanged so listeners that use
                // INotifyPropertyChanged see it too. OnKeyDown reads the current value on the next
                // key, so no other update is needed.
                btn.OnPropertyChanged("AllowDecimal");
            }
        }

        /// <summary>
        /// Gets or sets whether to allow -
        /// </summary>
        public bool AllowMinusSign
        {
            get { return (bool)GetValue(AllowMinusSignProperty); }
            set { SetValue(AllowMinusSignProperty, value); }
        }

        private static void OnAllowMinusSignPropertyChanged(DependencyObject dpObj, DependencyPropertyChangedEventArgs change)
        {
            InputTextBox btn = dpObj as InputTextBox;
            if (btn != null)
            {
                // Same forwarding as AllowDecimal, so the Subtract check in OnKeyDown follows the
                // new value from the next key onward.
                btn.OnPropertyChanged("AllowMinusSign");
            }
        }
        #endregion
    }
}
