using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors
{
	/// <summary>Represents a single-line text box.</summary>
	public class TextBox : TextBoxBase
	{
		/// <summary>Identifies the <see cref="TextChanged"/> routed event.</summary>
		public static readonly RoutedEvent TextChangedEvent;
		/// <summary>Identifies the <see cref="TextChanging"/> routed event.</summary>
		public static readonly RoutedEvent TextChangingEvent;
		/// <summary>Identifies the <see cref="MaxLength"/> dependency property.</summary>
		public static readonly DependencyProperty MaxLengthProperty;
		/// <summary>Identifies the <see cref="Text"/> dependency property.</summary>
		public static readonly DependencyProperty TextProperty;

		private bool _raiseTextChangingOnCoerce = true;

		/// <summary>Occurs when the <see cref="Text" /> property is changed.</summary>
		[Description("Occurs when the Text property is changed.")]
		public event EventHandler<StringPropertyChangedRoutedEventArgs> TextChanged
		{
			add { this.AddHandler(TextBox.TextChangedEvent, value); }
			remove { this.RemoveHandler(TextBox.TextChangedEvent, value); }
		}

		/// <summary>Occurs when the <see cref="Text" /> property is changing.</summary>
		[Description("Occurs when the Text property is changing.")]
		public event EventHandler<StringPropertyChangingRoutedEventArgs> TextChanging
		{
			add { this.AddHandler(TextBox.TextChangingEvent, value); }
			remove { this.RemoveHandler(TextBox.TextChangingEvent, value); }
		}

		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static TextBox()
		{
			// Register routed events that use an EventManager
			TextChangedEvent = EventManager.RegisterRoutedEvent("TextChanged", RoutingStrategy.Bubble, typeof(EventHandler<StringPropertyChangedRoutedEventArgs>), typeof(TextBox));
			TextChangingEvent = EventManager.RegisterRoutedEvent("TextChanging", RoutingStrategy.Bubble, typeof(EventHandler<StringPropertyChangingRoutedEventArgs>), typeof(TextBox));

			// Register dependency properties
			TextBox.MaxLengthProperty = System.Windows.Controls.TextBox.MaxLengthProperty.AddOwner(typeof(TextBox), new FrameworkPropertyMetadata(0));
			TextBox.TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(TextBox.OnTextChanged), new CoerceValueCallback(TextBox.CoerceTextValue), true, System.Windows.Data.UpdateSourceTrigger.LostFocus));

			// Ensure that WPF knows to look up the appropriate style
			TextBox.DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBox), new FrameworkPropertyMetadata(typeof(TextBox)));

			// Override the TextBoxBase.IsReadOnly dependency property's default value metadata
			TextBoxBase.IsReadOnlyProperty.OverrideMetadata(typeof(TextBox), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(TextBox.OnIsReadOnlyChanged)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TextBox"/> class.
		/// </summary>
		public TextBox()
		{
			this.UpdateTextView();
		}

		/// <summary>
		/// Coerces the value of the <see cref="Text" /> dependency property.
		/// </summary>
		private static object CoerceTextValue(DependencyObject d, object value)
		{
			TextBox textBox = d as TextBox;
			if ((textBox != null) && (textBox._raiseTextChangingOnCoerce))
				if (!textBox.RaiseTextChangingEvent(textBox.Text, value as string))
					return textBox.Text; // Restore the original value
			return value;
		}

		/// <summary>
		/// Called when the value of the <see cref="TextBoxBase.IsReadOnly" /> property is changed.
		/// </summary>
		/// <param name="d">A <see cref="DependencyObject" /> on which the operation is being performed.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs" /> which provides additional information about the event.</param>
		private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextBox textBox = d as TextBox;
			if (textBox != null)
			{
				TextBoxAutomationPeer peer = UIElementAutomationPeer.FromElement(textBox) as TextBoxAutomationPeer;
				if (peer != null)
					peer.OnIsReadOnlyChanged((bool)e.OldValue, (bool)e.NewValue);
			}
		}

		/// <summary>
		/// Called when the value of the <see cref="Text" /> dependency property is changed.
		/// </summary>
		/// <param name="d">A <see cref="DependencyObject" /> on which the operation is being performed.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs" /> which provides additional information about the event.</param>
		private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextBox textBox = d as TextBox;
			if (textBox != null)
			{
				textBox.UpdateTextView();
				textBox.OnTextChanged(new StringPropertyChangedRoutedEventArgs(TextBox.TextChangedEvent, (string)e.OldValue, (string)e.NewValue) { Source = textBox });
				TextBoxAutomationPeer peer = UIElementAutomationPeer.FromElement(textBox) as TextBoxAutomationPeer;
				if (peer != null)
					peer.OnValueChanged((string)e.OldValue, (string)e.NewValue);
			}
		}

		/// <summary>
		/// Raises the <see cref="TextChanged" /> event.
		/// </summary>
		/// <param name="e">A <see cref="StringPropertyChangedRoutedEventArgs" /> which provides additional information about the event.</param>
		protected virtual void OnTextChanged(StringPropertyChangedRoutedEventArgs e)
		{
			RaiseEvent(e);
		}

		/// <summary>
		/// Raises the <see cref="TextChanging" /> event.
		/// </summary>
		/// <param name="e">A <see cref="StringPropertyChangingRoutedEventArgs" /> which provides additional information about the event.</param>
		protected virtual void OnTextChanging(StringPropertyChangingRoutedEventArgs e)
		{
			RaiseEvent(e);
		}

		/// <summary>
		/// Raises the <see cref="TextChanging" /> event.
		/// </summary>
		/// <param name="oldValue">The old value of the <see cref="Text"/> property.</param>
		/// <param name="newValue">The new value of the <see cref="Text"/> property.</param>
		/// <returns>A value indicating whether the operation can succeed.</returns>
		private bool RaiseTextChangingEvent(string oldValue, string newValue)
		{
			StringPropertyChangingRoutedEventArgs e = new StringPropertyChangingRoutedEventArgs(TextBox.TextChangingEvent, oldValue, newValue);
			e.Source = this;
			this.OnTextChanging(e);
			return !e.Cancel;
		}

		/// <summary>
		/// Updates the source of the <see cref="Text" /> dependency property binding if necessary.
		/// </summary>
		private void UpdateSourceIfNecessary()
		{
			var bindingExpression = this.GetBindingExpression(MaskedTextBox.TextProperty);
			if (bindingExpression != null)
			{
				var binding = bindingExpression.ParentBinding;
				if ((binding != null) &&
					((binding.UpdateSourceTrigger == System.Windows.Data.UpdateSourceTrigger.LostFocus) || (binding.UpdateSourceTrigger == System.Windows.Data.UpdateSourceTrigger.Default)) &&
					(!this.IsKeyboardFocusWithin))
					bindingExpression.UpdateSource();
			}
		}

		/// <summary>
		/// Gets the editor's selected text.
		/// </summary>
		/// <returns>
		/// true if the method is successful; otherwise false
		/// </returns>
		protected override bool GetSelectedText(out string text)
		{
			var value = this.Text;
			var selLength = this.SelectionLength;

			if ((string.IsNullOrEmpty(value)) || (selLength == 0))
			{
				text = null;
				return false;
			}

			var startIndex = this.SelectionFirstIndex;
			if (startIndex < value.Length)
			{
				if (startIndex + selLength < value.Length)
					value = value.Substring(startIndex, selLength);
				else
					value = value.Substring(startIndex);
			}
			text = value;
			return true;
		}

		/// <summary>
		/// Gets or sets the maximum length of text that can be entered in the text box.
		/// </summary>
		/// <value>
		/// The maximum length of text that can be entered in the text box, or 0 to indicate that there is no maximum limit.
		/// </value>
		public int MaxLength
		{
			get { return (int)this.GetValue(TextBox.MaxLengthProperty); }
			set { this.SetValue(TextBox.MaxLengthProperty, value); }
		}

		/// <summary>
		/// Returns an instance of <see cref="TextBoxAutomationPeer" />.
		/// </summary>
		/// <returns>An instance of <see cref="TextBoxAutomationPeer" />.</returns>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new TextBoxAutomationPeer(this);
		}

		/// <summary>
		/// Raises the <see cref="System.Windows.UIElement.IsKeyboardFocusWithinChanged" /> routed event by invoking <see cref="System.Windows.UIElement.OnIsKeyboardFocusWithinChanged" />.
		/// </summary>
		/// <param name="e">Event data for the event. </param>
		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnIsKeyboardFocusWithinChanged(e);

			if (!this.IsKeyboardFocusWithin)
			{
				var focusScope = FocusManager.GetFocusScope(this);
				var focused = System.Windows.Input.Keyboard.FocusedElement as DependencyObject;

				DependencyObject dependencyObject = null;
				if (focused != null)
					dependencyObject = FocusManager.GetFocusScope(focused);

				if (dependencyObject != focusScope)
					this.UpdateSourceIfNecessary();
			}
		}

		/// <summary>
		/// Replaces a range of the <see cref="Text" /> with the specified text.
		/// </summary>
		protected override bool ReplaceText(int startIndex, int length, string text)
		{
			// Ensure that the control is not read-only
			if (this.IsReadOnly)
				return false;

			// Normalize the range
			if (startIndex < 0)
			{
				length += startIndex;
				startIndex = 0;
			}
			if (length < 0)
				length = 0;

			var oldValue = this.Text ?? string.Empty;

			// Replace selected text (or insert text)
			var preText = (startIndex < oldValue.Length ? oldValue.Substring(0, startIndex) : oldValue);
			var postText = (startIndex + length < oldValue.Length ? oldValue.Substring(startIndex + length) : string.Empty);

			int insertedLength = 0;
			string newValue;
			if (string.IsNullOrEmpty(text))
			{
				newValue = preText + postText;
			}
			else
			{
				newValue = preText + text + postText;
				insertedLength = text.Length;

				// Ensure that the maximum length has not been exceeded
				if ((this.MaxLength != 0) && (newValue.Length > this.MaxLength))
				{
					// Determine the amount to remove from the inserted text
					var amount = newValue.Length - this.MaxLength;
					if (amount < text.Length)
					{
						insertedLength = text.Length - amount;
						newValue = preText + text.Substring(0, insertedLength) + postText;
					}
					else // Nothing can be inserted
					{
						insertedLength = 0;
						newValue = preText + postText;
					}
				}
			}

			// Allow handlers to cancel the edit
			if (!this.RaiseTextChangingEvent(this.Text, newValue))
				return false;

			// The changing event was already raised, so don't raise it again while coercing the new text
			try
			{
				this._raiseTextChangingOnCoerce = false;
				this.Text = newValue;
			}
			finally
			{
				this._raiseTextChangingOnCoerce = true;
			}

			var caretIndex = this.GetNextCaretIndex(startIndex, insertedLength);

			this.SetCaretIndex(caretIndex);
			return true;
		}

		/// <summary>
		/// Sets the value of the editor's selected text.
		/// </summary>
		/// <param name="text">The new text.</param>
		/// <returns>
		/// true if the method is successful; otherwise false
		/// </returns>
		protected override bool SetSelectedText(string text)
		{
			return this.ReplaceText(this.SelectionFirstIndex, this.SelectionLength, text);
		}

		/// <summary>
		/// Gets or sets the text of the text box.
		/// </summary>
		/// <value>The text.</value>
		[Localizability(LocalizationCategory.Text)]
		public string Text
		{
			get { return (string)this.GetValue(TextBox.TextProperty); }
			set { this.SetValue(TextBox.TextProperty, value); }
		}

		/// <summary>
		/// Updates the view that contains the text.
		/// </summary>
		protected sealed override void UpdateTextView()
		{
			// Initialize the text view
			this.TextView = new TextView(this.FontFamily, this.FontSize, this.FontStyle, this.FontWeight, this.Foreground, this.Text);
		}
	}
}
