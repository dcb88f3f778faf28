using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using QuaneniaSoftware.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives.RegularExpressions;
using System.Windows.Data;

namespace QuaneniaSoftware.Windows.Controls.Editors {
	/// <summary>
	/// Represents a textbox that provides data entry using a mask.
	/// </summary>
	public class MaskedTextBox : TextBoxBase {
		
		// Fields
		private DfaInputStateProvider inputStateProvider;
		private bool processTextChange = true;
		private bool raiseTextChangingEvent = true;

		// Routed Events
		/// <summary>
		/// Identifies the <see cref="IsMatchedChanged"/> routed event.
		/// </summary>
		public static readonly RoutedEvent IsMatchedChangedEvent = EventManager.RegisterRoutedEvent("IsMatchedChanged", RoutingStrategy.Bubble, typeof(EventHandler<BooleanPropertyChangedRoutedEventArgs>), typeof(MaskedTextBox));
		/// <summary>
		/// Identifies the <see cref="IsMatchedTerminallyChanged"/> routed event.
		/// </summary>
		public static readonly RoutedEvent IsMatchedTerminallyChangedEvent = EventManager.RegisterRoutedEvent("IsMatchedTerminallyChanged", RoutingStrategy.Bubble, typeof(EventHandler<BooleanPropertyChangedRoutedEventArgs>), typeof(MaskedTextBox));
		/// <summary>
		/// Identifies the <see cref="TextChanged"/> routed event.
		/// </summary>
		public static readonly RoutedEvent TextChangedEvent = TextBox.TextChangedEvent.AddOwner(typeof(MaskedTextBox));
		/// <summary>
		/// Identifies the <see cref="TextChanging"/> routed event.
		/// </summary>
		public static readonly RoutedEvent TextChangingEvent = TextBox.TextChangingEvent.AddOwner(typeof(MaskedTextBox));

		// Properties
		private static readonly DependencyPropertyKey IsMatchedPropertyKey = DependencyProperty.RegisterReadOnly("IsMatched", typeof(bool), typeof(MaskedTextBox), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsMatchedPropertyChanged)));
		private static readonly DependencyPropertyKey IsMatchedTerminallyPropertyKey = DependencyProperty.RegisterReadOnly("IsMatchedTerminally", typeof(bool), typeof(MaskedTextBox), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsMatchedTerminallyPropertyChanged)));
		/// <summary>Identifies the <see cref="IsCaseSensitive"/> dependency property.</summary>
		public static readonly DependencyProperty IsCaseSensitiveProperty = DependencyProperty.Register("IsCaseSensitive", typeof(bool), typeof(MaskedTextBox), new FrameworkPropertyMetadata(false));
		/// <summary>Identifies the <see cref="IsMatched"/> dependency property. This is a read-only dependency property.</summary>
		public static readonly DependencyProperty IsMatchedProperty = IsMatchedPropertyKey.DependencyProperty;
		/// <summary>Identifies the <see cref="IsMatchedTerminally"/> dependency property. This is a read-only dependency property.</summary>
		public static readonly DependencyProperty IsMatchedTerminallyProperty = IsMatchedTerminallyPropertyKey.DependencyProperty;
		/// <summary>Identifies the <see cref="Mask"/> dependency property.</summary>
		public static readonly DependencyProperty MaskProperty = DependencyProperty.Register("Mask", typeof(string), typeof(MaskedTextBox), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnMaskPropertyChanged), new CoerceValueCallback(OnMaskPropertyCoerceValue)), new ValidateValueCallback(OnMaskPropertyValidateValue));
		/// <summary>Identifies the <see cref="MaskType"/> dependency property.</summary>
		public static readonly DependencyProperty MaskTypeProperty = DependencyProperty.Register("MaskType", typeof(MaskType), typeof(MaskedTextBox), new FrameworkPropertyMetadata(MaskType.Regex, new PropertyChangedCallback(OnMaskTypePropertyChanged)));
		/// <summary>Identifies the <see cref="PromptBrush"/> attached dependency property.</summary>
		public static readonly DependencyProperty PromptBrushProperty = DependencyProperty.RegisterAttached("PromptBrush", typeof(Brush), typeof(MaskedTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnPromptBrushPropertyChanged)));
		/// <summary>Identifies the <see cref="PromptChar"/> attached dependency property.</summary>
		public static readonly DependencyProperty PromptCharProperty = DependencyProperty.RegisterAttached("PromptChar", typeof(char), typeof(MaskedTextBox), new FrameworkPropertyMetadata('_', FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnPromptCharPropertyChanged)));
		/// <summary>Identifies the <see cref="PromptGeometry"/> attached dependency property.</summary>
		public static readonly DependencyProperty PromptGeometryProperty = DependencyProperty.RegisterAttached("PromptGeometry", typeof(Geometry), typeof(MaskedTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnPromptGeometryPropertyChanged)));
		/// <summary>Identifies the <see cref="PromptIndicatorType"/> attached dependency property.</summary>
		public static readonly DependencyProperty PromptIndicatorTypeProperty = DependencyProperty.RegisterAttached("PromptIndicatorType", typeof(IndicatorType), typeof(MaskedTextBox), new FrameworkPropertyMetadata(IndicatorType.Geometry, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnPromptIndicatorTypePropertyChanged)));
		/// <summary>Identifies the <see cref="PromptIndicatorVisibility"/> attached dependency property.</summary>
		public static readonly DependencyProperty PromptIndicatorVisibilityProperty = DependencyProperty.RegisterAttached("PromptIndicatorVisibility", typeof(IndicatorVisibility), typeof(MaskedTextBox), new FrameworkPropertyMetadata(IndicatorVisibility.FocusedOnly, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnPromptIndicatorVisibilityPropertyChanged)));
		/// <summary>Identifies the <see cref="Text"/> dependency property.</summary>
		public static readonly new DependencyProperty TextProperty = TextBox.TextProperty.AddOwner(typeof(MaskedTextBox), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnTextPropertyChanged), new CoerceValueCallback(OnTextPropertyCoerceValue), true, System.Windows.Data.UpdateSourceTrigger.LostFocus));

		/// <summary>
		/// Initializes static members of the <see cref="MaskedTextBox"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static MaskedTextBox() {
			#pragma warning disable 612

			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MaskedTextBox), new FrameworkPropertyMetadata(typeof(MaskedTextBox)));
			TextBoxBase.IsReadOnlyProperty.OverrideMetadata(typeof(MaskedTextBox), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsReadOnlyPropertyChanged)));
			#pragma warning restore 612
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MaskedTextBox"/> class.
		/// </summary>
		public MaskedTextBox() {
			#pragma warning disable 612

			this.CoerceValue(MaskProperty);
			this.UpdateMaskedTextStates();
			#pragma warning restore 612
		}

		private static object OnMaskPropertyCoerceValue(DependencyObject obj, object baseValue) {
			if (string.IsNullOrEmpty(baseValue as string)) {
				return null;
			}
			return baseValue;
		}

		private static object OnTextPropertyCoerceValue(DependencyObject obj, object value) {
			MaskedTextBox maskedTextBox = obj as MaskedTextBox;
			if (maskedTextBox != null) {
				if (maskedTextBox.raiseTextChangingEvent) {
					StringPropertyChangingRoutedEventArgs e = new StringPropertyChangingRoutedEventArgs(MaskedTextBox.TextChangingEvent, maskedTextBox.Text, value as string);
					e.Source = maskedTextBox;
					maskedTextBox.OnTextChanging(e);
					if (e.Cancel) {
						return e.OldValue;
					}
					return e.NewValue;
				}
			}
			return value;
		}

		private static void OnIsMatchedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
			MaskedTextBox maskedTextBox = obj as MaskedTextBox;
			if (maskedTextBox != null) {
				maskedTextBox.OnIsMatchedChanged((bool)e.OldValue, (bool)e.NewValue);
			}
		}

		private static void OnIsMatchedTerminallyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
			MaskedTextBox maskedTextBox = obj as MaskedTextBox;
			if (maskedTextBox != null) {
				maskedTextBox.OnIsMatchedTerminallyChanged((bool)e.OldValue, (bool)e.NewValue);
			}
		}

		private static void OnIsReadOnlyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
			MaskedTextBox maskedTextBox = obj as MaskedTextBox;
			if (maskedTextBox != null) {
				MaskedTextBoxAutomationPeer automationPeer = System.Windows.Automation.Peers.UIElementAutomationPeer.FromElement(maskedTextBox) as MaskedTextBoxAutomationPeer;
				if (automationPeer != null) {
					automationPeer.RaiseValueAutomationEvents((bool)e.OldValue, (bool)e.NewValue);
				}
			}
		}

		private static void OnMaskPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
			MaskedTextBox maskedTextBox = obj as MaskedTextBox;
			if (maskedTextBox != null) {
				maskedTextBox.UpdateMaskedTextStates();
			}
		}

		private static void OnMaskTypePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
			MaskedTextBox maskedTextBox = obj as MaskedTextBox;
			if (maskedTextBox != null) {
				maskedTextBox.UpdateMaskedTextStates();
			}
		}

		private static void OnPromptBrushPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
			MaskedTextBox maskedTextBox = obj as MaskedTextBox;
			if (maskedTextBox != null) {
				maskedTextBox.UpdateTextView();
			}
		}

		private static void OnPromptCharPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
			MaskedTextBox maskedTextBox = obj as MaskedTextBox;
			if (((maskedTextBox != null) && (IndicatorType.Character == maskedTextBox.PromptIndicatorType))) {
				maskedTextBox.UpdateTextView();
			}
		}

		private static void OnPromptGeometryPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
			MaskedTextBox maskedTextBox = obj as MaskedTextBox;
			if (((maskedTextBox != null) && (IndicatorType.Geometry == maskedTextBox.PromptIndicatorType))) {
				maskedTextBox.UpdateTextView();
			}
		}

		private static void OnPromptIndicatorTypePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
			MaskedTextBox maskedTextBox = obj as MaskedTextBox;
			if (maskedTextBox != null) {
				maskedTextBox.UpdateTextView();
			}
		}

		private static void OnPromptIndicatorVisibilityPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
			MaskedTextBox maskedTextBox = obj as MaskedTextBox;
			if (maskedTextBox != null) {
				maskedTextBox.UpdateTextView();
			}
		}

		private static void OnTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
			MaskedTextBox maskedTextBox = obj as MaskedTextBox;
			if (maskedTextBox != null) {
				if (maskedTextBox.processTextChange && (maskedTextBox.inputStateProvider != null)) {
					maskedTextBox.UpdateInputStateProvider((string)e.NewValue);
				}

				StringPropertyChangedRoutedEventArgs eArgs = new StringPropertyChangedRoutedEventArgs(MaskedTextBox.TextChangedEvent, (string)e.OldValue, (string)e.NewValue);
				eArgs.Source = maskedTextBox;
				maskedTextBox.OnTextChanged(eArgs);

				MaskedTextBoxAutomationPeer automationPeer = System.Windows.Automation.Peers.UIElementAutomationPeer.FromElement(maskedTextBox) as MaskedTextBoxAutomationPeer;
				if (automationPeer != null) {
					automationPeer.RaiseValueAutomationEvents((string)e.OldValue, (string)e.NewValue);
				}
			}
		}

		private void UpdateInputStateProvider(string text) {
			DfaInputStateProvider provider = this.inputStateProvider.Append(text, this.IsCaseSensitive);
			if ((provider == null) || (DfaMatchType.NoMatch == provider.MatchType)) {
				provider = this.inputStateProvider.Append(string.Empty, this.IsCaseSensitive);
			}
			if ((provider != null) && (DfaMatchType.NoMatch != provider.MatchType)) {
				this.raiseTextChangingEvent = false;
				try {
					this.inputStateProvider = provider;
					this.UpdateTextView();
					this.CoerceIsMatchedPropertyValues();
				} finally {
					this.raiseTextChangingEvent = true;
				}
			}
		}

		private void CoerceIsMatchedPropertyValues() {
			if ((this.inputStateProvider != null) && (DfaMatchType.Match == this.inputStateProvider.MatchType)) {
				if (!this.IsMatched) {
					this.IsMatched = true;
				}
				if (this.IsMatchedTerminally) {
					this.IsMatchedTerminally = false;
				}
				return;
			}
			if ((this.inputStateProvider != null) && (DfaMatchType.MatchTerminal == this.inputStateProvider.MatchType)) {
				if (!this.IsMatched) {
					this.IsMatched = true;
				}
				if (!this.IsMatchedTerminally) {
					this.IsMatchedTerminally = true;
				}
				return;
			}
			if (this.IsMatched) {
				this.IsMatched = false;
			}
			if (this.IsMatchedTerminally) {
				this.IsMatchedTerminally = false;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void UpdateMaskedTextStates() {
			try {
				string mask = this.Mask;
				if (MaskType.Wildcard == this.MaskType) {
					mask = WildcardTranslator.Translate(mask);
				}
				this.inputStateProvider = new DfaInputStateProvider(mask);
				this.UpdateInputStateProvider(this.Text);
			} catch (Exception) {
				this.inputStateProvider = null;
			}
			this.UpdateTextView();
		}

		private void UpdateReadOnlyContent() {
			BindingExpression bindingExpression = this.GetBindingExpression(TextProperty);
			if (bindingExpression != null) {
				Binding binding = bindingExpression.ParentBinding;
				if ((binding != null) && ((UpdateSourceTrigger.LostFocus == binding.UpdateSourceTrigger) || (UpdateSourceTrigger.Default == binding.UpdateSourceTrigger)) && !this.IsKeyboardFocusWithin) {
					bindingExpression.UpdateSource();
				}
			}
		}

		private static bool OnMaskPropertyValidateValue(object value) {
			string input = value as string;
			if (!string.IsNullOrEmpty(input)) {
				MaskParser.Parse(input);
			}
			return true;
		}

		/// <summary>
		/// Returns the index of the text caret closest to the specified physical location.
		/// </summary>
		/// <param name="pt">The <see cref="Point"/> to search for.</param>
		/// <returns>The nearest pos corresponding to the nearest editable character at the specified position.</returns>
		protected override int GetCaretIndexAtPoint(Point pt) {
			int caretIndex = base.GetCaretIndexAtPoint(pt);
			ITextView textView = this.TextView;
			if ((caretIndex != -1) && (textView != null)) {
				int lastEditableCaretIndex = -1;
				int index = textView.CaretMinimum;
				while (index <= textView.CaretMaximum) {
					if (index >= caretIndex) {
						return caretIndex;
					}
					if (textView.IsEditable(index)) {
						lastEditableCaretIndex = index;
					}
					if (!textView.HasCharacter(index)) {
						return lastEditableCaretIndex;
					}
					index++;
				}
				return lastEditableCaretIndex;
			}
			return caretIndex;
		}

		/// <summary>
		/// Returns a value indicating whether the specified text has been successfully obtained from the selection.
		/// </summary>
		/// <param name="text">A value indicating the text produced from the operation.</param>
		/// <returns>Whether the specified text has been successfully obtained from the selection.</returns>
		protected override bool GetSelectedText(out string text) {
			string str = this.Text;
			int selectionLength = this.SelectionLength;
			if ((!string.IsNullOrEmpty(str)) && (selectionLength != 0)) {
				int selectionFirstIndex = this.SelectionFirstIndex;
				if (selectionFirstIndex < str.Length) {
					if ((selectionFirstIndex + selectionLength) < str.Length) {
						str = str.Substring(selectionFirstIndex, selectionLength);
					} else {
						str = str.Substring(selectionFirstIndex);
					}
				}
				text = str;
				return true;
			}
			text = null;
			return false;
		}

		/// <summary>
		/// Returns an <see cref="AutomationPeer"/> for the <see cref="MaskedTextBox"/>.
		/// </summary>
		/// <returns>An <see cref="AutomationPeer"/> for the <see cref="MaskedTextBox"/>.</returns>
		protected override AutomationPeer OnCreateAutomationPeer() {
			return new MaskedTextBoxAutomationPeer(this);
		}

		/// <summary>
		/// Invoked when an unhandled <see cref="Keyboard.KeyboardFocusChangedEvent"/> attached event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
		/// </summary>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e) {
			base.OnIsKeyboardFocusWithinChanged(e);
			if (IndicatorVisibility.FocusedOnly == this.PromptIndicatorVisibility) {
				this.UpdateTextView();
			}
			if (!this.IsKeyboardFocusWithin) {
				DependencyObject focusScope = FocusManager.GetFocusScope(this);
				DependencyObject focusedElement = Keyboard.FocusedElement as DependencyObject;
				DependencyObject focusedElementScope = (focusedElement != null) ? FocusManager.GetFocusScope(focusedElement) : null;
				if (focusScope != focusedElementScope) {
					this.UpdateReadOnlyContent();
				}
			}
		}

		/// <summary>
		/// Called when <see cref="IsMatched" /> property changes.
		/// </summary>
		/// <param name="oldValue">The previous old value.</param>
		/// <param name="newValue">The new value.</param>
		protected virtual void OnIsMatchedChanged(bool oldValue, bool newValue) {
			this.RaiseEvent(new BooleanPropertyChangedRoutedEventArgs(MaskedTextBox.IsMatchedChangedEvent, oldValue, newValue) { Source = this });
		}

		/// <summary>
		/// Called when <see cref="IsMatchedTerminally" /> property changes.
		/// </summary>
		/// <param name="oldValue">The previous old value.</param>
		/// <param name="newValue">The new value.</param>
		protected virtual void OnIsMatchedTerminallyChanged(bool oldValue, bool newValue) {
			this.RaiseEvent(new BooleanPropertyChangedRoutedEventArgs(MaskedTextBox.IsMatchedTerminallyChangedEvent, oldValue, newValue) { Source = this });
		}

		/// <summary>
		/// Raises the <see cref="TextChangedEvent"/> routed event.
		/// </summary>
		/// <param name="e">The <see cref="StringPropertyChangedRoutedEventArgs"/> that contains the routed event data.</param>
		protected virtual void OnTextChanged(StringPropertyChangedRoutedEventArgs e) {
			this.RaiseEvent(e);
		}

		/// <summary>
		/// Raises the <see cref="TextChangingEvent"/> routed event.
		/// </summary>
		/// <param name="e">The <see cref="StringPropertyChangingRoutedEventArgs"/> that contains the routed event data.</param>
		protected virtual void OnTextChanging(StringPropertyChangingRoutedEventArgs e) {
			this.RaiseEvent(e);
		}

		/// <summary>
		/// Replaces the text in the region specified.
		/// </summary>
		/// <param name="startIndex">The start index of the region to replace.</param>
		/// <param name="length">The length of the region to replace.</param>
		/// <param name="text">The text to insert in place of the region.</param>
		/// <returns>Whether the text has been successfully replaced.</returns>
		protected override bool ReplaceText(int startIndex, int length, string text) {
			if ((!this.IsReadOnly) && (this.inputStateProvider != null)) {
				int caretIndex;
				DfaInputStateProvider provider = this.inputStateProvider.Merge(startIndex, length, text, this.IsCaseSensitive, out caretIndex);
				if ((provider == null) || (DfaMatchType.NoMatch == provider.MatchType)) {
					return false;
				}
				StringPropertyChangingRoutedEventArgs e = new StringPropertyChangingRoutedEventArgs(TextChangingEvent, this.Text, provider.Text);
				e.Source = this;
				OnTextChanging(e);
				if (e.Cancel) {
					return false;
				}
				if (string.Compare(e.NewValue, provider.Text, StringComparison.CurrentCulture) != 0) {
					provider = this.inputStateProvider.Append(e.NewValue, this.IsCaseSensitive);
					if ((provider == null) || (DfaMatchType.NoMatch == provider.MatchType)) {
						return false;
					}
				}
				this.raiseTextChangingEvent = false;
				try {
					this.inputStateProvider = provider;
					this.processTextChange = false;
					try {
						this.Text = provider.Text;
					} finally {
						this.processTextChange = true;
					}
					this.UpdateTextView();
					this.CoerceIsMatchedPropertyValues();
				} finally {
					this.raiseTextChangingEvent = true;
				}
				caretIndex = this.GetNextCaretIndex(0, caretIndex, false);
				ITextView textView = this.TextView;
				if ((textView != null) && !textView.IsEditable(caretIndex)) {
					caretIndex = this.GetNextCaretIndex(caretIndex, 1);
				}
				this.SetCaretIndex(caretIndex);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Updates the text view based on the current text.
		/// </summary>
		protected sealed override void UpdateTextView() {
			if ((IndicatorVisibility.Never != this.PromptIndicatorVisibility) && (((IndicatorVisibility.FocusedOnly != this.PromptIndicatorVisibility) || this.IsKeyboardFocusWithin))) {
				if (IndicatorType.Character == this.PromptIndicatorType) {
					this.TextView = new MaskedTextView(base.FontFamily, base.FontSize, base.FontStyle, base.FontWeight, base.Foreground, this.inputStateProvider, this.PromptChar, this.PromptBrush);
				} else {
					this.TextView = new MaskedTextView(base.FontFamily, base.FontSize, base.FontStyle, base.FontWeight, base.Foreground, this.inputStateProvider, this.PromptGeometry, this.PromptBrush);
				}
			} else {
				this.TextView = new MaskedTextView(base.FontFamily, base.FontSize, base.FontStyle, base.FontWeight, base.Foreground, this.inputStateProvider);
			}
		}

		// Properties

		/// <summary>
		/// Gets or sets whether text is case sensitive.
		/// </summary>
		/// <value>Whether text is case sensitive.</value>
		/// <seealso cref="MaskedTextBox.IsCaseSensitiveProperty"/>
		public bool IsCaseSensitive {
			get { return (bool)GetValue(IsCaseSensitiveProperty); }
			set { SetValue(IsCaseSensitiveProperty, value); }
		}

		/// <summary>
		/// Gets whether the entire text has been matched. This is a read-only dependency property.
		/// </summary>
		/// <value>Whether the entire text has been matched.</value>
		/// <seealso cref="MaskedTextBox.IsMatchedProperty"/>
		public bool IsMatched {
			get { return (bool)GetValue(IsMatchedProperty); }
			private set { SetValue(IsMatchedPropertyKey, value); }
		}

		/// <summary>
		/// Gets whether the entire text has been matched, and it's impossible to get another matching string. This is a read-only dependency property.
		/// </summary>
		/// <value>Whether the entire text has been matched, and it's impossible to get another matching string.</value>
		/// <seealso cref="MaskedTextBox.IsMatchedTerminallyProperty"/>
		public bool IsMatchedTerminally {
			get { return (bool)GetValue(IsMatchedTerminallyProperty); }
			private set { SetValue(IsMatchedTerminallyPropertyKey, value); }
		}

		/// <summary>
		/// Gets or sets the mask.
		/// </summary>
		/// <value>The mask.</value>
		/// <seealso cref="MaskedTextBox.MaskProperty"/>
		public string Mask {
			get { return (string)GetValue(MaskProperty); }
			set { SetValue(MaskProperty, value); }
		}

		/// <summary>
		/// Gets or sets the mask type.
		/// </summary>
		/// <value>The mask type.</value>
		/// <seealso cref="MaskedTextBox.MaskTypeProperty"/>
		public MaskType MaskType {
			get { return (MaskType)GetValue(MaskTypeProperty); }
			set { SetValue(MaskTypeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the prompt brush. This is an inherited attached dependency property.
		/// </summary>
		/// <value>The prompt brush.</value>
		/// <seealso cref="MaskedTextBox.PromptBrushProperty"/>
		public Brush PromptBrush {
			get { return (Brush)GetValue(PromptBrushProperty); }
			set { SetValue(PromptBrushProperty, value); }
		}

		/// <summary>
		/// Gets or sets the char to use as a prompt when indicating a place where required input is expected. This is an attached dependency property that defaults to an underscore. This is inherited property.
		/// </summary>
		/// <value>The char to use as a prompt when indicating a place where required input is expected.</value>
		/// <remarks>
		/// This property is only used if the <see cref="MaskedTextBox.PromptIndicatorTypeProperty"/> is set to <see cref="IndicatorType.Character"/>.
		/// </remarks>
		/// <seealso cref="MaskedTextBox.PromptCharProperty"/>
		public char PromptChar {
			get { return (char)GetValue(PromptCharProperty); }
			set { SetValue(PromptCharProperty, value); }
		}

		/// <summary>
		/// Gets or sets the geometry to use as a prompt when indicating a place where required input is expected. This is an inherited attached dependency property.
		/// </summary>
		/// <value>The geometry to use as a prompt when indicating a place where required input is expected.</value>
		/// <remarks>
		/// This property is only used if the <see cref="MaskedTextBox.PromptIndicatorTypeProperty"/> is set to <see cref="IndicatorType.Geometry"/>.
		/// </remarks>
		/// <seealso cref="MaskedTextBox.PromptGeometryProperty"/>
		public Geometry PromptGeometry {
			get { return (Geometry)GetValue(PromptGeometryProperty); }
			set { SetValue(PromptGeometryProperty, value); }
		}

		/// <summary>
		/// Gets or sets the type of graphical indicator to use when indicating a place where required input is expected. This is an attached dependency property that defaults to <see cref="IndicatorType.Geometry"/>. This is inherited property.
		/// </summary>
		/// <value>The type of graphical indicator to use when indicating a place where required input is expected.</value>
		/// <seealso cref="MaskedTextBox.PromptIndicatorTypeProperty"/>
		public IndicatorType PromptIndicatorType {
			get { return (IndicatorType)GetValue(PromptIndicatorTypeProperty); }
			set { SetValue(PromptIndicatorTypeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the visibility mode for the prompt indicator. This is an attached dependency property that defaults to <see cref="IndicatorVisibility.FocusedOnly"/>. This is inherited property.
		/// </summary>
		/// <value>The visibility mode for the prompt indicator.</value>
		/// <seealso cref="MaskedTextBox.PromptIndicatorVisibilityProperty"/>
		public IndicatorVisibility PromptIndicatorVisibility {
			get { return (IndicatorVisibility)GetValue(PromptIndicatorVisibilityProperty); }
			set { SetValue(PromptIndicatorVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		/// <seealso cref="MaskedTextBox.TextProperty"/>
		[Localizability(LocalizationCategory.Text)]
		public new string Text {
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		// Routed Event Handlers

		/// <summary>
		/// Occurs when the <see cref="IsMatched"/> property is changed.
		/// </summary>
		[Description("Occurs when the IsMatched property is changed.")]
		public event EventHandler<BooleanPropertyChangedRoutedEventArgs> IsMatchedChanged {
			add { this.AddHandler(MaskedTextBox.IsMatchedChangedEvent, value); }
			remove { this.RemoveHandler(MaskedTextBox.IsMatchedChangedEvent, value); }
		}

		/// <summary>
		/// Occurs when the <see cref="IsMatchedTerminally"/> property is changed.
		/// </summary>
		[Description("Occurs when the IsMatchedTerminally property is changed.")]
		public event EventHandler<BooleanPropertyChangedRoutedEventArgs> IsMatchedTerminallyChanged {
			add { this.AddHandler(MaskedTextBox.IsMatchedTerminallyChangedEvent, value); }
			remove { this.RemoveHandler(MaskedTextBox.IsMatchedTerminallyChangedEvent, value); }
		}

		/// <summary>
		/// Occurs when the <see cref="Text"/> property is changed.
		/// </summary>
		[Description("Occurs when the Text property is changed.")]
		public new event EventHandler<StringPropertyChangedRoutedEventArgs> TextChanged {
			add { this.AddHandler(MaskedTextBox.TextChangedEvent, value); }
			remove { this.RemoveHandler(MaskedTextBox.TextChangedEvent, value); }
		}

		/// <summary>
		/// Occurs when the <see cref="Text"/> property is changing.
		/// </summary>
		[Description("Occurs when the Text property is changing.")]
		public new event EventHandler<StringPropertyChangingRoutedEventArgs> TextChanging {
			add { this.AddHandler(MaskedTextBox.TextChangingEvent, value); }
			remove { this.RemoveHandler(MaskedTextBox.TextChangingEvent, value); }
		}
	}
}
