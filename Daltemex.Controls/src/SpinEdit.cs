/*
 * A numeric entry control that pairs a templated TextBox, which holds the typed text, with a
 * nullable double Value, which holds the number. Value and InternalValue copy each other through
 * their change callbacks, and CoerceValue checks both against Minimum, Maximum and ForceInteger.
 * Routed commands step Value by SmallChange or LargeChange, clamped to the range. Text is filtered
 * character by character on every change, keys are screened in PreviewKeyDown, and the text is
 * pushed to the binding on its Text property on Enter, on focus loss, on Up/Down and, if enabled,
 * on key release. OnApplyTemplate must run before any text-box handler, the context menu or
 * cut/paste can work, because they all use the _textBox it finds.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Media;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Daltemex.Controls.Properties;
using Daltemex.Moxie.ImageResources;

namespace Daltemex.Controls
{
    /// <summary>
    /// A variant of NumericUpDown control that contains an editable text area (SpinEdit)
    /// </summary>
    [TemplatePart(Name = TextBoxPart, Type = typeof(TextBox))]
    public class SpinEdit : Control
    {
        /// <summary>
        /// The name of the textbox part in the control
        /// </summary>
        public const string TextBoxPart = "PART_TextBox";

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SpinEdit"/> is integer.
        /// </summary>
        /// <value><c>true</c> if integer; otherwise, <c>false</c>.</value>
        public bool ForceInteger
        {
            get { return (bool)GetValue(ForceIntegerProperty); }
            // Setting this runs ForceIntegerPropertyChanged, which re-coerces Value so that
            // CoerceValue can floor it. It also narrows the characters that GetValidChars allows.
            set
            {
                SetValue(ForceIntegerProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enable text value changed].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [enable text value changed]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableTextValueChanged { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is undo enabled.
        /// </summary>
        [Bindable(true)]
        [Category("Behavior")]
        public bool IsUndoEnabled
        {
            get { return (bool)GetValue(IsUndoEnabledProperty); }
            set { SetValue(IsUndoEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the large change.
        /// </summary>
        /// <value>The large change.</value>
        [Bindable(true)]
        [Category("Behavior")]
        public double LargeChange
        {
            // Default 1.0. IsValidChange rejects negative, NaN and infinite values. Zero is
            // allowed, and then the large-step commands only clamp the current value.
            get { return (double)GetValue(LargeChangeProperty); }
            set { SetValue(LargeChangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum.
        /// </summary>
        /// <value>The maximum.</value>
        [Bindable(true)]
        [Category("Behavior")]
        public double? Maximum
        {
            // Null means there is no upper bound. CoerceMaximum raises a value below Minimum up to
            // Minimum.
            get { return (double?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum decimal places.
        /// </summary>
        /// <value>The maximum decimal places.</value>
        [Bindable(true)]
        [Category("Behavior")]
        public int? MaximumDecimalPlaces
        {
            // Null means committed text is not rounded. IsValidMaximumDecimalPlaces rejects
            // negative counts. The rounding is applied in CorrectTextPropertyValue, not in
            // CoerceValue.
            get { return (int?)GetValue(MaximumDecimalPlacesProperty); }
            set { SetValue(MaximumDecimalPlacesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimum.
        /// </summary>
        /// <value>The minimum.</value>
        [Bindable(true)]
        [Category("Behavior")]
        public double? Minimum
        {
            // Null means there is no lower bound. A change re-coerces Maximum first and then
            // Value.
            get { return (double?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Gets or sets the small change.
        /// </summary>
        /// <value>The small change.</value>
        [Bindable(true)]
        [Category("Behavior")]
        public double SmallChange
        {
            // Default 0.1. It is validated like LargeChange.
            get { return (double)GetValue(SmallChangeProperty); }
            set { SetValue(SmallChangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        [Bindable(true)]
        [Category("Behavior")]
        public double? Value
        {
            // Binds two-way by default. It is coerced by CoerceValue, and each change is copied
            // into InternalValue and raises ValueChanged.
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the internal value.
        /// </summary>
        /// <value>The internal value.</value>
        [Bindable(true)]
        [Category("Behavior")]
        internal double? InternalValue
        {
            // Mirror of Value. A change here is copied back into Value. The back-and-forth stops
            // because WPF raises no change callback when a property is set to the value it already
            // has.
            get { return (double?)GetValue(InternalValueProperty); }
            set { SetValue(InternalValueProperty, value); }
        }

        #endregion Properties

        #region Properies - DependencyProperties

        /// <summary>
        /// The is integer property
        /// </summary>
        public static readonly DependencyProperty ForceIntegerProperty =
            DependencyProperty.Register("ForceInteger", typeof(bool), typeof(SpinEdit),
                new FrameworkPropertyMetadata(false, ForceIntegerPropertyChanged));

        /// <summary>
        /// Identifies the Undo dependency property.
        /// </summary>
        public static readonly DependencyProperty IsUndoEnabledProperty =
            DependencyProperty.Register("IsUndoEnabled", typeof(bool), typeof(SpinEdit),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Identifies the LargeChange dependency property.
        /// </summary>
        public static readonly DependencyProperty LargeChangeProperty =
            DependencyProperty.Register("LargeChange", typeof(double), typeof(SpinEdit),
                new FrameworkPropertyMetadata(1.0), IsValidChange);

        /// <summary>
        /// The large value decrease
        /// </summary>
        public static readonly RoutedCommand LargeValueDecrease = new RoutedCommand("LargeValueDecrease", typeof(SpinEdit));

        /// <summary>
        /// The large value increase
        /// </summary>
        public static readonly RoutedCommand LargeValueIncrease = new RoutedCommand("LargeValueIncrease", typeof(SpinEdit));

        /// <summary>
        /// Identifies the <see cref="MaximumDecimalPlaces"></see> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumDecimalPlacesProperty =
            DependencyProperty.Register("MaximumDecimalPlaces", typeof(int?), typeof(SpinEdit),
                new FrameworkPropertyMetadata(null, OnMaximumDecimalPlaces), IsValidMaximumDecimalPlaces);

        /// <summary>
        /// Identifies the Maximum dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double?), typeof(SpinEdit),
                new FrameworkPropertyMetadata(null, OnMaximumChanged, CoerceMaximum), IsValidDoubleValue);

        /// <summary>
        /// Identifies the Minimum dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double?), typeof(SpinEdit),
                new FrameworkPropertyMetadata(null, OnMinimumChanged), IsValidDoubleValue);

        /// <summary>
        /// Identifies the SmallChange dependency property.
        /// </summary>
        public static readonly DependencyProperty SmallChangeProperty =
            DependencyProperty.Register("SmallChange", typeof(double), typeof(SpinEdit),
                new FrameworkPropertyMetadata(0.1), IsValidChange);

        /// <summary>
        /// The small value decrease
        /// </summary>
        public static readonly RoutedCommand SmallValueDecrease = new RoutedCommand("SmallValueDecrease", typeof(SpinEdit));

        /// <summary>
        /// The spin cut
        /// </summary>
        public static readonly RoutedCommand SpinCut = new RoutedCommand("SpinCut", typeof(SpinEdit));

        /// <summary>
        /// The spin paste
        /// </summary>
        public static readonly RoutedCommand SpinPaste = new RoutedCommand("SpinPaste", typeof(SpinEdit));

        /// <summary>
        /// The small value increase
        /// </summary>
        public static readonly RoutedCommand SmallValueIncrease = new RoutedCommand("SmallValueIncrease", typeof(SpinEdit));

        /// <summary>
        /// The value changed event
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<double?>), typeof(TextBox));

        /// <summary>
        /// The value property
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(SpinEdit),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnValueChanged, CoerceValue), IsValidDoubleValue);

        /// <summary>
        /// Identifies the internal <see cref="InternalValue"/> dependency property.
        /// </summary>
        internal static readonly DependencyProperty InternalValueProperty =
            DependencyProperty.Register("InternalValue", typeof(double?), typeof(SpinEdit),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    InternalValuePropertyChanged, CoerceValue), IsValidDoubleValue);

        /// <summary>
        /// Re-entrancy guard for TextboxDataChanged, which writes textBox.Text and so raises
        /// TextChanged again. The field is static, so one flag is shared by every SpinEdit
        /// instance.
        /// </summary>
        private static bool _modifyingValue = false;
        /// <summary>
        /// Fallback character set for a TextBox whose templated parent is not a SpinEdit. It is
        /// built once, from the culture current when the type is first used.
        /// </summary>
        private static string _validChars;
        /// <summary>
        /// Set by OnApplyTemplate and null until then. The cut, paste and Ctrl-key handlers all use
        /// it.
        /// </summary>
        private TextBox _textBox;

        /// <summary>
        /// Occurs when the value of the control is changed.
        /// </summary>
        [Category("Behavior")]
        public event RoutedPropertyChangedEventHandler<double?> ValueChanged
        {
            // Handlers go through the routed event system, so ValueChanged bubbles and can be
            // handled by ancestors as well as on the control.
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        #endregion Properies - DependencyProperties

        #region Constructors

        /// <summary>
        /// Overriding the default style key makes WPF look up the theme style for SpinEdit, which
        /// supplies the template containing PART_TextBox.
        /// </summary>
        static SpinEdit()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SpinEdit),
                new FrameworkPropertyMetadata(typeof(SpinEdit)));

            // The decimal separator is read once here. A later culture change is seen by
            // GetValidChars, which rebuilds its string on every call, but not by this fallback.
            _validChars = "0123456789-+" + System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
        }

        /// <summary>
        /// The spinedit constructor
        /// </summary>
        public SpinEdit()
        {
            // Commands executed on this control, or bubbling up from inside it, reach the handlers
            // bound here. SpinCut and SpinPaste also get CanExecute handlers, which enable or
            // disable their context-menu items.
            CommandBindings.Add(new CommandBinding(SmallValueIncrease, ExecuteSmallValueIncrease));
            CommandBindings.Add(new CommandBinding(SmallValueDecrease, ExecuteSmallValueDecrease));
            CommandBindings.Add(new CommandBinding(LargeValueIncrease, ExecuteLargeValueIncrease));
            CommandBindings.Add(new CommandBinding(LargeValueDecrease, ExecuteLargeValueDecrease));
            CommandBindings.Add(new CommandBinding(SpinCut, ExecuteCut, CanExecuteCut));
            CommandBindings.Add(new CommandBinding(SpinPaste, ExecutePaste, CanExecutePaste));
            
        }

        /// <summary>
        /// The gets getcharfromkey
        /// </summary>
        public static char GetCharFromKey(Key key)
        {
            // Converts a WPF Key to the character it would type under the current keyboard state,
            // so Shift and the active layout are taken into account. A space is returned when no
            // character results.
            char ch = ' ';

            int virtualKey = KeyInterop.VirtualKeyFromKey(key);
            // GetKeyboardState fills one byte per virtual key, which is why the array holds 256
            // bytes.
            byte[] keyboardState = new byte[256];
            GetKeyboardState(keyboardState);

            // ToUnicode needs a hardware scan code as well as the virtual key, so the virtual key
            // is mapped to one here.
            uint scanCode = MapVirtualKey((uint)virtualKey, MapType.MAPVK_VK_TO_VSC);
            StringBuilder stringBuilder = new StringBuilder(2);

            // ToUnicode returns -1 for a dead key, 0 when no character is produced, and the count
            // of characters written otherwise. Any positive count takes just the first character.
            int result = ToUnicode((uint)virtualKey, scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0);
            switch (result)
            {
                case -1:
                    break;
                case 0:
                    break;
                case 1:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
                default:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
            }
            return ch;
        }

        /// <summary>
        /// Translation modes for MapVirtualKey. Only MAPVK_VK_TO_VSC is used in this class.
        /// </summary>
        public enum MapType : uint
        {
            MAPVK_VK_TO_VSC = 0x0,
            MAPVK_VSC_TO_VK = 0x1,
            MAPVK_VK_TO_CHAR = 0x2,
            MAPVK_VSC_TO_VK_EX = 0x3,
        }

        /// <summary>
        /// Win32 call that copies the up/down and toggle state of every virtual key into the array.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetKeyboardState(byte[] lpKeyState);

        /// <summary>
        /// Win32 call that maps between virtual keys, scan codes and characters, as chosen by
        /// uMapType.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint MapVirtualKey(uint uCode, MapType uMapType);

        /// <summary>
        /// Win32 call that writes the Unicode text for a key and keyboard state into pwszBuff, up
        /// to cchBuff characters.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState,
          [Out, MarshalAs(UnmanagedType.LPWStr)]
            StringBuilder pwszBuff,
            int cchBuff, uint wFlags);

        #endregion Constructors

        #region Methods

        /// <summary>
        /// When overridden in a derived class, is invoked whenever
        /// application code or internal processes (such as a rebuilding layout pass)
        /// call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>.
        /// In simplest terms, this means the method is called just before a UI element displays in an application.
        /// For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The base call must come first so that the template is applied and GetTemplateChild
            // can find its parts.
            base.OnApplyTemplate();
            _textBox = GetTemplateChild(TextBoxPart) as TextBox;

            // A template without a TextBox named PART_TextBox leaves _textBox null and attaches no
            // handlers or menu.
            if (_textBox != null)
            {
                _textBox.LostKeyboardFocus += TextBoxLostFocus;
                _textBox.KeyDown += TextBoxKeyDown;
                _textBox.PreviewKeyDown += _TextBox_PreviewKeyDown;
                _textBox.TextChanged += TextboxDataChanged;
                _textBox.KeyUp += TextBoxKeyUp;
                // Replaces the TextBox's default context menu with the Cut/Copy/Paste menu wired
                // to this control's commands.
                _textBox.ContextMenu = CreateContentMenu();
            }
        }

        /// <summary>
        /// Only active when EnableTextValueChanged is true. It then pushes the text to the binding
        /// source after each key release.
        /// </summary>
        private void TextBoxKeyUp(object sender, KeyEventArgs e)
        {
            if (EnableTextValueChanged)
            {
                TextBox txtBox = sender as TextBox;

                // Skipped while the text ends with the decimal separator, so an incomplete entry
                // such as "3." is not pushed to the source yet.
                if (txtBox != null && !txtBox.Text.EndsWith(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
                {
                    BindingExpression bindingxp = BindingOperations.GetBindingExpression(txtBox, TextBox.TextProperty);

                    if (bindingxp != null)
                        bindingxp.UpdateSource();
                }
            }
        }

        /// <summary>
        /// Returns the <see cref="T:System.String"/> representation of the value objects.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> representation of the value objects.
        /// </returns>
        public override string ToString()
        {
            // A null Value yields an empty string.
            return Value.ToString();
        }

        /// <summary>
        /// Called when the <see cref="Value"/> of the control is changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected virtual void OnValueChanged(double? oldValue, double? newValue)
        {
            // Overrides should call this base method, since it is the only place that raises
            // ValueChangedEvent. The event carries both the old and the new value.
            var eventArgs = new RoutedPropertyChangedEventArgs<double?>(oldValue,
                newValue) { RoutedEvent = ValueChangedEvent };

            RaiseEvent(eventArgs);
        }

        /// <summary>
        /// Keeps Maximum from falling below Minimum. For example, Minimum 5 and a requested Maximum
        /// 3 give Maximum 5. A null Maximum is left as it is.
        /// </summary>
        private static object CoerceMaximum(DependencyObject d, object value)
        {
            var setter = (SpinEdit)d;

            if (value != null)
            {
                if (setter.Minimum != null)
                {
                    var minimum = setter.Minimum.Value;

                    if ((double)value < minimum)
                        return minimum;
                }
            }

            return value;
        }

        /// <summary>
        /// Shared coercion for Value and InternalValue. An out-of-range entry beeps and yields the
        /// current value limited to the bound. An in-range entry is floored when ForceInteger is
        /// on, so 2.7 gives 2 and -2.3 gives -3. Out-of-range results are returned without
        /// flooring.
        /// </summary>
        private static object CoerceValue(DependencyObject d, object value)
        {
            var setter = d as SpinEdit;

            if (setter != null)
            {
                // Before the control has loaded, values pass unchanged. Values set earlier are
                // only checked when something later re-coerces them.
                if (!setter.IsLoaded)
                    return value;

                // A null current Value counts as 0 here. For example, with Minimum 5 and no value,
                // entering 2 gives Math.Max(0, 5) = 5.
                double valueToCompare = 0;

                if (setter.Value != null)
                    valueToCompare = setter.Value.Value;


                // A null value is accepted as is and means "no value".
                var coercedValue = value as double?;

                if (!coercedValue.HasValue)
                    return value;

                var castedValue = coercedValue.Value;

                if (setter.Minimum != null)
                {
                    var minimum = setter.Minimum.Value;

                    // For example, with Minimum 0 and current value 4, entering -3 beeps and gives
                    // Math.Max(4, 0) = 4, so the old value stays.
                    if (castedValue < minimum)
                    {
                        SystemSounds.Beep.Play();
                        return Math.Max(valueToCompare, minimum);
                    }
                }

                if (setter.Maximum != null)
                {
                    var maximum = setter.Maximum.Value;

                    // A value above Maximum beeps and becomes the smaller of the current value and
                    // Maximum. For example, with Maximum 10 and current 7, entering 12 gives 7.
                    if (castedValue > maximum)
                    {
                        SystemSounds.Beep.Play();
                        return Math.Min(valueToCompare, maximum);
                    }
                }

                if (setter.ForceInteger)
                    return Math.Floor(castedValue);
            }

            return value;
        }

        /// <summary>
        /// Commits the typed text to the binding source. If conversion or validation fails,
        /// UpdateTarget reloads the text from the source, so the rejected text is discarded.
        /// </summary>
        private void CorrectTextPropertyValue(TextBox textBox)
        {
            var bindingxp = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);

            if (bindingxp != null)
            {
                bindingxp.UpdateSource();

                if (bindingxp.Status == BindingStatus.UpdateSourceError)
                    bindingxp.UpdateTarget();
            }

            if (MaximumDecimalPlaces != null)
            {
                // Builds a custom format with up to MaximumDecimalPlaces optional digits. For
                // example, 2 gives "0.##", so 3.14159 shows as "3.14" and 2.5 as "2.5". 0 gives
                // "0", so 3.7 shows as "4".
                var format = "0";

                if (MaximumDecimalPlaces.Value > 0)
                    format += "." + new string('#', MaximumDecimalPlaces.Value);

                // decimal.Parse reads the text using the current culture and throws if the text is
                // not a number.
                var decimalVal = decimal.Parse(textBox.Text);
                // Writing Text here runs TextboxDataChanged again on the reformatted string.
                textBox.Text = decimalVal.ToString(format);

                // The rounded text is pushed to the source a second time, so the bound value
                // matches what is shown.
                if (bindingxp != null)
                {
                    bindingxp.UpdateSource();

                    if (bindingxp.Status == BindingStatus.UpdateSourceError)
                        bindingxp.UpdateTarget();
                }
            }
        }

        /// <summary>
        /// A null Value counts as 0. The result is clamped up to Minimum when one is set. For
        /// example, Value 0.5, LargeChange 1 and Minimum 0 give 0.
        /// </summary>
        private void ExecuteLargeValueDecrease(object sender, ExecutedRoutedEventArgs e)
        {
            var val = (Value.HasValue ? Value.Value : 0.0) - LargeChange;

            Value = Minimum.HasValue ? Math.Max(Minimum.Value, val) : val;
        }

        /// <summary>
        /// A null Value counts as 0. The result is clamped down to Maximum. For example, Value 9.5,
        /// LargeChange 1 and Maximum 10 give 10.
        /// </summary>
        private void ExecuteLargeValueIncrease(object sender, ExecutedRoutedEventArgs e)
        {
            var val = (Value.HasValue ? Value.Value : 0.0) + LargeChange;

            Value = Maximum.HasValue ? Math.Min(Maximum.Value, val) : val;
        }

        /// <summary>
        /// The assignment passes through CoerceValue. With ForceInteger on, the result is floored,
        /// so from 2 a decrease of 0.1 gives 1.9, which becomes 1.
        /// </summary>
        private void ExecuteSmallValueDecrease(object sender, ExecutedRoutedEventArgs e)
        {
            var val = (Value.HasValue ? Value.Value : 0.0) - SmallChange;

            Value = Minimum.HasValue ? Math.Max(Minimum.Value, val) : val;
        }

        /// <summary>
        /// With no Value and no Maximum, an increase gives 0.1. With ForceInteger on, 2 + 0.1 = 2.1
        /// is floored back to 2 by CoerceValue.
        /// </summary>
        private void ExecuteSmallValueIncrease(object sender, ExecutedRoutedEventArgs e)
        {
            var val = (Value.HasValue ? Value.Value : 0.0) + SmallChange;

            Value = Maximum.HasValue ? Math.Min(Maximum.Value, val) : val;
        }

        /// <summary>
        /// Re-coerces Value so the ForceInteger floor is applied to, or dropped from, the current
        /// value.
        /// </summary>
        private static void ForceIntegerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var setter = d as SpinEdit;

            if (setter != null)
                setter.CoerceValue(ValueProperty);
        }

        /// <summary>
        /// The allowed characters for this instance, built from the current culture's decimal
        /// separator. In whole-number mode everything from '+' onward is cut off, which removes
        /// both '+' and the decimal separator, so only digits and '-' are allowed.
        /// </summary>
        private string GetValidChars()
        {
            var chars = "0123456789-+" + System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            return ForceInteger ? chars.Substring(0, chars.LastIndexOf('+')) : chars;
        }

        /// <summary>
        /// Called when [internal value changed].
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The event data.</param>
        private static void InternalValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Copies the mirrored value back into Value, which is coerced and raises ValueChanged
            // if it differs.
            var ctrl = (SpinEdit)d;
            ctrl.SetValue(ValueProperty, e.NewValue);
        }

        /// <summary>
        /// Step sizes must be finite and at least zero. A failed check makes WPF throw
        /// ArgumentException on the set.
        /// </summary>
        private static bool IsValidChange(object value)
        {
            var castedValue = (double)value;
            return IsValidDoubleValue(value) && (castedValue >= 0.0);
        }

        private static bool IsValidDoubleValue(object value)
        {
            // Accepts null, because null means no bound or no value. Rejects any value that is not
            // a double.
            if (!(value is double?) && (value != null))
                return false;

            var val = (double?)value;

            if (!val.HasValue)
                return true;

            // NaN and both infinities are refused, so Value, Minimum and Maximum stay finite or
            // null.
            return !(double.IsNaN(val.Value) || double.IsInfinity(val.Value));
        }

        /// <summary>
        /// Accepts null or any count of zero or more.
        /// </summary>
        private static bool IsValidMaximumDecimalPlaces(object value)
        {
            if (!(value is int?) && (value != null))
                return false;

            var val = (int?)value;

            if (!val.HasValue)
                return true;

            return val.Value >= 0;
        }

        /// <summary>
        /// Re-coerces Value against the new upper bound.
        /// </summary>
        private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var setter = (SpinEdit)d;
            if (setter != null)
                setter.CoerceValue(ValueProperty);
        }

        /// <summary>
        /// Re-coerces Value. CoerceValue does not read MaximumDecimalPlaces, so the displayed
        /// rounding only changes at the next commit.
        /// </summary>
        private static void OnMaximumDecimalPlaces(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var setter = (SpinEdit)d;
            if (setter != null)
                setter.CoerceValue(ValueProperty);
        }

        private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var setter = (SpinEdit)d;
            if (setter != null)
            {
                // Maximum is coerced first so that it is raised to at least the new Minimum before
                // Value is checked against both bounds.
                setter.CoerceValue(MaximumProperty);
                setter.CoerceValue(ValueProperty);
            }
        }

        /// <summary>
        /// Called when [value changed].
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The event data.</param>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (SpinEdit)d;

            if (ctrl != null)
            {
                // InternalValue is updated before the event is raised, so handlers already see
                // both properties in agreement.
                ctrl.SetValue(InternalValueProperty, e.NewValue);
                ctrl.OnValueChanged((double?)e.OldValue, (double?)e.NewValue);
            }
        }

        /// <summary>
        /// Rebuilds the text from scratch. It keeps the allowed digits and the first decimal
        /// separator, and drops every other character. Any '-' or '+' found anywhere is removed and
        /// only recorded. The caret index is decreased by one for every dropped character.
        /// </summary>
        private static void TextboxDataChanged(object sender, TextChangedEventArgs e)
        {
            if (_modifyingValue)
                return;

            // Only the separator's first character is used for the per-character comparisons
            // below.
            var decimalChar = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0];
            var decimalSeperator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

            try
            {
                // Set before Text is written below, so the nested TextChanged returns at once
                // instead of filtering again.
                _modifyingValue = true;

                var decimalPosition = 0;
                var isMinus = false;
                var isPlus = false;

                var textBox = sender as TextBox;
                var sb = new StringBuilder(100);

                if (textBox != null)
                {
                    var text = textBox.Text;
                    var selection = textBox.SelectionStart;
                    var owner = textBox.TemplatedParent as SpinEdit;
                    // The owning SpinEdit's ForceInteger decides whether '+' and the separator are
                    // allowed.
                    var validChars = owner != null ? owner.GetValidChars() : _validChars;

                    // A leading decimal separator gets a "0" put in front of it, and the caret
                    // moves one place right to allow for the added zero.
                    if (text.StartsWith(new string(decimalChar, 1)))
                    {
                        text = "0" + text;
                        selection++;
                    }

                    // ReSharper disable once ForCanBeConvertedToForeach
                    // ReSharper disable once LoopCanBeConvertedToQuery
                    for (var i = 0; i < text.Length; i++)
                    {
                        var ch = text[i];

                        if (validChars.Contains(ch) && ch != '\\')
                        {
                            if (ch == '-')
                            {
                                isMinus = true;
                                if (selection > 0)
                                    selection--;
                            }
                            else if (ch == '+')
                            {
                                isPlus = true;
                                if (selection > 0)
                                    selection--;
                            }
                            else if (ch == decimalChar)
                            {
                                // Counts separators. Only the first is kept, so "1.2.3" becomes
                                // "1.23".
                                decimalPosition++;
                                if (decimalPosition == 1)
                                    sb.Append(ch);
                                else if (selection > 0)
                                    selection--;
                            }
                            else
                                sb.Append(ch);
                        }
                        else
                        {
                            if (selection > 0)
                                selection--;
                        }
                    }
                    // A '-' anywhere makes the number negative, so "12-3" becomes "-123". A zero
                    // right after the sign is dropped unless a separator follows it: "-05" becomes
                    // "-5", "-0" becomes "-", and "-0.5" is kept.
                    if (isMinus)
                    {
                        sb.Insert(0, '-');
                        if (sb.ToString().StartsWith("-0") && !sb.ToString().StartsWith("-0" + decimalSeperator))
                        {
                            sb.Remove(1, 1);
                        }
                        else
                        {
                            selection++;
                        }
                    }

                    // A '+' anywhere removes the minus sign, so typing '+' into "-12" gives "12".
                    if (isPlus)
                    {
                        while (sb.ToString().Contains('-'))
                        {
                            sb.Remove(0, 1);
                        }
                    }

                    // Empty text is replaced with "0", so the box is never left blank.
                    if (string.IsNullOrEmpty(sb.ToString()))
                        sb.Append("0");

                    // Only a lone separator is left here, for example after typing "+.". It
                    // becomes "0.", with the caret after the separator.
                    if (sb.ToString().Equals(decimalSeperator))
                    {
                        sb.Insert(0, "0");
                        selection = 2;
                    }

                    textBox.Text = sb.ToString();

                    // Drops one leading zero unless the separator follows it: "05" becomes "5" and
                    // "0.5" is kept. Only one zero goes, so "007" becomes "07".
                    if (textBox.Text.Length > 1 && textBox.Text.StartsWith("0") && !textBox.Text.StartsWith("0" + decimalSeperator))
                    {
                        textBox.Text = textBox.Text.Substring(1);
                    }

                    // For a lone "0" the caret goes after the digit. Otherwise the caret index is
                    // capped at the text length.
                    if (textBox.Text == "0")
                        textBox.SelectionStart = 1;
                    else
                        textBox.SelectionStart = selection < textBox.Text.Length ? selection : textBox.Text.Length;
                }
            }
            finally
            {
                // Clearing the flag in finally keeps later edits filtered even if an exception
                // escaped above.
                _modifyingValue = false;
            }
        }

        /// <summary>
        /// Enter commits and normalises the text. Escape discards the edit by reloading the text
        /// from the binding source. Other keys are ignored here.
        /// </summary>
        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;

            if (e.Key == Key.Return)
            {
                CorrectTextPropertyValue(textBox);
                return;
            }

            if (e.Key != Key.Escape || textBox == null)
                return;

            var bindingxp = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);

            if (bindingxp != null)
                bindingxp.UpdateTarget();
        }

        /// <summary>
        /// Leaving the box commits the text, the same as pressing Enter.
        /// </summary>
        private void TextBoxLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox != null)
                CorrectTextPropertyValue(textBox);
        }

        /// <summary>
        /// Up and Down first push the current text to the source, except while it ends with the
        /// separator. Ctrl+C, Ctrl+V and Ctrl+X are run as the standard commands on the inner
        /// TextBox and marked handled. Other keys are screened by the character they would type.
        /// </summary>
        void _TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                TextBox txtBox = sender as TextBox;

                if (txtBox != null && !txtBox.Text.EndsWith(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
                {
                    BindingExpression bindingxp = BindingOperations.GetBindingExpression(txtBox, TextBox.TextProperty);

                    if (bindingxp != null)
                        bindingxp.UpdateSource();
                }
            }

            //for copy paste and cut
            if (e.Key == Key.C || e.Key == Key.V || e.Key == Key.X)
            {
                // Ctrl is read from the live keyboard state, so either Ctrl key works.
                var ctrl = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

                if (ctrl && e.Key == Key.C)
                {
                    ApplicationCommands.Copy.Execute(null, _textBox);
                    e.Handled = true;
                    return;
                }

                if (ctrl && e.Key == Key.V)
                {
                    ApplicationCommands.Paste.Execute(null, _textBox);
                    e.Handled = true;
                    return;
                }

                if (ctrl && e.Key == Key.X)
                {
                    ApplicationCommands.Cut.Execute(null, _textBox);
                    e.Handled = true;
                    return;
                }
            }

            // The character depends on the current Shift state and keyboard layout, which is why
            // the Win32 translation is used rather than the Key value alone.
            var aChar = GetCharFromKey(e.Key);

            string aCharToString = aChar.ToString();
            var validChars = GetValidChars();

            // validChars from '-' onward is "-+" plus the separator, or just "-" under
            // ForceInteger. Sign and separator keys are also matched by Key, because their typed
            // character can differ between layouts.
            if (validChars.Substring(validChars.IndexOf('-')).Contains(aCharToString)
                || e.Key == Key.OemPeriod
                || e.Key == Key.Decimal
                || e.Key == Key.OemPlus || e.Key == Key.Add || e.Key == Key.OemMinus || e.Key == Key.Subtract)
            {
                if (ForceInteger)
                {
                    // With ForceInteger and Minimum exactly 0, only the minus keys pass this
                    // branch; '+' and the separator are swallowed. A null Minimum never equals 0.
                    // When this check does not block a separator key, TextboxDataChanged still
                    // strips the separator.
                    if (Minimum == 0 && e.Key != Key.OemMinus && e.Key != Key.Subtract)
                    {
                        e.Handled = true;
                        return;
                    }
                }
            }

            else if ("0123456789".Contains(aCharToString))
                return;
            else if (e.Key >= Key.A)
                e.Handled = true;
            else if (e.Key >= Key.Z)
                e.Handled = true;
            else if (e.Key == Key.Space)
                e.Handled = true;
        }


        /// <summary>
        /// Builds a three-item menu. Cut uses SpinCut and Paste uses SpinPaste, so their CanExecute
        /// handlers enable or disable them. Copy uses the standard command directly. Each item has
        /// a 16-pixel icon from the image resources and a localised header.
        /// </summary>
        private ContextMenu CreateContentMenu()
        {
            ContextMenu contextMenu = new ContextMenu();
            var item = new MenuItem();

            item.Header = Properties.Resources.MoxieCommon_Cut;
            item.InputGestureText = "Ctrl+X";
            item.Command = SpinEdit.SpinCut;

            var chartConfigImg = new Image();
            chartConfigImg.Height = 16;
            chartConfigImg.Source = ImageDpiHelper.GetImageResourse("Common/Edit/Cut_small");
            item.Icon = chartConfigImg;
            contextMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = Properties.Resources.MoxieCommon_Copy;
            item.Command = ApplicationCommands.Copy;

            chartConfigImg = new Image();
            chartConfigImg.Height = 16;
            chartConfigImg.Source = ImageDpiHelper.GetImageResourse("Common/Edit/Copy_small");
            item.Icon = chartConfigImg;
            contextMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = Properties.Resources.MoxieCommon_Paste;
            item.Command = SpinEdit.SpinPaste;
            item.InputGestureText = "Ctrl+V";

            chartConfigImg = new Image();
            chartConfigImg.Height = 16;
            chartConfigImg.Source = ImageDpiHelper.GetImageResourse("Common/Edit/Paste_small");
            item.Icon = chartConfigImg;
            contextMenu.Items.Add(item);



            return contextMenu;
        }

        void CanExecuteCut(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only while some text is selected in the inner TextBox.
            e.CanExecute = !string.IsNullOrEmpty(_textBox.SelectedText);
        }

        void ExecuteCut(object sender, ExecutedRoutedEventArgs e)
        {
            // Moves the selected text to the clipboard. The following TextChanged is filtered, so
            // an emptied box shows "0".
            _textBox.Cut();
        }

        /// <summary>
        /// Enabled only when the clipboard text parses as a 32-bit integer. For example, "42"
        /// enables Paste, while "1.5" or "abc" disables it.
        /// </summary>
        void CanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            string clipboardTxt = null;
            try
            {
                clipboardTxt = Clipboard.GetText();
            }
            catch (Exception)
            {
                return;
            }

            int integerValue = 0;

            // Int32.TryParse returns false for null, so an empty or non-text clipboard leaves
            // Paste disabled.
            if (Int32.TryParse(clipboardTxt, out integerValue))
                e.CanExecute = true;
        }
        /// <summary>
        /// Inserts the clipboard text at the caret. TextboxDataChanged then filters the result like
        /// typed input.
        /// </summary>
        void ExecutePaste(object sender, ExecutedRoutedEventArgs e)
        {
            _textBox.Paste();
        }

        #endregion Methods
    }
}
