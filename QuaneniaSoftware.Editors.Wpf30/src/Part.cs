using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using QuaneniaSoftware.Windows;

namespace QuaneniaSoftware.Windows.Controls.Editors {
	/// <summary>
	/// Represents an editor allowing editing of part of a larger value.
	/// </summary>
	[DesignTimeVisible(false)]
	[TemplatePart(Name = "PART_MaskedTextBox", Type = typeof(MaskedTextBox))]
	public class Part : ContentControl {

		private MaskedTextBox maskedTextBox;

		// Property storage
		/// <summary>
		/// Identifies the <see cref="BackgroundEditable"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty BackgroundEditableProperty = DependencyProperty.Register("BackgroundEditable", typeof(Brush), typeof(Part), new FrameworkPropertyMetadata(null));
		/// <summary>
		/// Identifies the <see cref="BackgroundNonEditable"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty BackgroundNonEditableProperty = DependencyProperty.Register("BackgroundNonEditable", typeof(Brush), typeof(Part), new FrameworkPropertyMetadata(null));
		/// <summary>
		/// Identifies the <see cref="ForegroundEditable"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ForegroundEditableProperty = DependencyProperty.Register("ForegroundEditable", typeof(Brush), typeof(Part), new FrameworkPropertyMetadata(null));
		/// <summary>
		/// Identifies the <see cref="ForegroundNonEditable"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ForegroundNonEditableProperty = DependencyProperty.Register("ForegroundNonEditable", typeof(Brush), typeof(Part), new FrameworkPropertyMetadata(null));
		/// <summary>
		/// Identifies the <see cref="IsEditable"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable",	typeof(bool), typeof(Part), new FrameworkPropertyMetadata(true));
		/// <summary>
		/// Identifies the <see cref="IsFocusMovedOnTerminalMatches"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsFocusMovedOnTerminalMatchesProperty = DependencyProperty.Register("IsFocusMovedOnTerminalMatches", typeof(bool), typeof(Part), new FrameworkPropertyMetadata(false));
		/// <summary>
		/// Identifies the <see cref="MoveFocusCharacters"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MoveFocusCharactersProperty = DependencyProperty.Register("MoveFocusCharacters", typeof(string), typeof(Part), new FrameworkPropertyMetadata(null));
		/// <summary>
		/// Identifies the <see cref="SpinBehavior"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SpinBehaviorProperty = DependencyProperty.Register("SpinBehavior", typeof(SpinBehavior), typeof(Part), new FrameworkPropertyMetadata(SpinBehavior.NoWrap));
		
		// Template part names
		private const string PART_MASKEDTEXTBOX = "PART_MaskedTextBox";

		/// <summary>
		/// Initializes the <see cref="Part"/> class. 
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static Part() {
			// Register metadata overrides
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Part), new FrameworkPropertyMetadata(typeof(Part)));
			FocusableProperty.OverrideMetadata(typeof(Part), new FrameworkPropertyMetadata(false));
			IsTabStopProperty.OverrideMetadata(typeof(Part), new FrameworkPropertyMetadata(false));
		}
		
		/// <summary>
		/// Gets or sets the background brush to use when editable.
		/// </summary>
		/// <value>
		/// A <see cref="Brush" />.
		/// </value>
		public Brush BackgroundEditable {
			get { return (Brush)this.GetValue(BackgroundEditableProperty); }
			set { this.SetValue(BackgroundEditableProperty, value); }
		}

		/// <summary>
		/// Gets or sets the background brush to use when not editable.
		/// </summary>
		/// <value>
		/// A <see cref="Brush" />.
		/// </value>
		public Brush BackgroundNonEditable {
			get { return (Brush)this.GetValue(BackgroundNonEditableProperty); }
			set { this.SetValue(BackgroundNonEditableProperty, value); }
		}

		/// <summary>
		/// Gets or sets the foreground brush to use when editable.
		/// </summary>
		/// <value>
		/// A <see cref="Brush" />.
		/// </value>
		public Brush ForegroundEditable {
			get { return (Brush)this.GetValue(ForegroundEditableProperty); }
			set { this.SetValue(ForegroundEditableProperty, value); }
		}

		/// <summary>
		/// Gets or sets the foreground brush to use when not editable.
		/// </summary>
		/// <value>
		/// A <see cref="Brush" />.
		/// </value>
		public Brush ForegroundNonEditable {
			get { return (Brush)this.GetValue(ForegroundNonEditableProperty); }
			set { this.SetValue(ForegroundNonEditableProperty, value); }
		}

		/// <summary>
		/// Gets or sets whether this part is editable.
		/// The default value is <c>True</c>.
		/// </summary>
		/// <value>
		/// A <see cref="Boolean"/> indicating whether this part is editable.  The default value is <c>True</c>.
		/// </value>
		public bool IsEditable {
			get { return (bool)this.GetValue(IsEditableProperty); }
			set { this.SetValue(IsEditableProperty, value); }
		}

		/// <summary>
		/// Gets or sets whether focus is moved when the masked text box reports a terminal match.
		/// The default value is <c>False</c>.
		/// </summary>
		/// <value>
		/// A <see cref="Boolean"/> indicating whether focus is moved when a match is found.  The default value is <c>False</c>.
		/// </value>
		public bool IsFocusMovedOnTerminalMatches {
			get { return (bool)this.GetValue(IsFocusMovedOnTerminalMatchesProperty); }
			set { this.SetValue(IsFocusMovedOnTerminalMatchesProperty, value); }
		}

		/// <summary>
		/// Checks to see if the text is valid.
		/// </summary>
		/// <param name="text">The text to evaluate.</param>
		/// <returns>
		/// <c>True</c> if the text is valid; otherwise, <c>false</c>.
		/// </returns>
		/// <remarks>The default implementation always returns <c>True</c>.</remarks>
		protected virtual bool IsValidText(string text) {
			return true;
		}

		/// <summary>
		/// Gets the <see cref="MaskedTextBox"/> used by this part.
		/// </summary>
		/// <value>The <see cref="MaskedTextBox"/> used by this part.</value>
		protected MaskedTextBox MaskedTextBox {
			get { return this.maskedTextBox; }
			private set { this.maskedTextBox = value; }
		}
		
		/// <summary>
		/// Gets or sets a String containing the characters that will cause focus to be moved rather than entered.
		/// The default value is <c>null</c> or an empty string.
		/// </summary>
		/// <value>
		/// A String containing the characters that will cause focus to be moved rather than entered.
		/// The default value is <c>null</c> or an empty string.
		/// </value>
		public string MoveFocusCharacters {
			get { return (string)this.GetValue(MoveFocusCharactersProperty); }
			set { this.SetValue(MoveFocusCharactersProperty, value); }
		}

		/// <summary>
		/// Called when the template of the control has been applied.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			this.MaskedTextBox = this.GetTemplateChild(PART_MASKEDTEXTBOX) as MaskedTextBox;

			if (this.MaskedTextBox != null) {
				this.MaskedTextBox.IsMatchedTerminallyChanged += new EventHandler<BooleanPropertyChangedRoutedEventArgs>(OnMaskedTextBoxIsMatchedTerminallyChanged);
				this.MaskedTextBox.TextChanging += new EventHandler<StringPropertyChangingRoutedEventArgs>(OnMaskedTextBoxTextChanging);
				this.MaskedTextBox.TextChanged += new EventHandler<StringPropertyChangedRoutedEventArgs>(OnMaskedTextBoxTextChanged);
			}
		}

		/// <summary>
		/// Handles the <see cref="MaskedTextBox.IsMatchedTerminallyChanged"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="PropertyChangedRoutedEventArgs{T}"/> that contains event information.</param>
		[SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		private void OnMaskedTextBoxIsMatchedTerminallyChanged(object sender, BooleanPropertyChangedRoutedEventArgs e) {
			MaskedTextBox maskedTextBox = sender as MaskedTextBox;
			if (maskedTextBox != null) {
				if (maskedTextBox.IsMatchedTerminally) {
					if (this.IsKeyboardFocusWithin) {
						if (IsFocusMovedOnTerminalMatches)
							maskedTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
					}
				}
			}
		}

		/// <summary>
		/// Called when text has changed.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="StringPropertyChangedRoutedEventArgs"/> that contains event information.</param>
		[SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		protected virtual void OnMaskedTextBoxTextChanged(object sender, StringPropertyChangedRoutedEventArgs e) {
		}

		/// <summary>
		/// Called when text is changing.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="StringPropertyChangingRoutedEventArgs"/> that contains event information.</param>
		[SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		protected virtual void OnMaskedTextBoxTextChanging(object sender, StringPropertyChangingRoutedEventArgs e) {
			// Cancel invalid text
			if (!this.IsValidText(e.NewValue)) {
				e.Cancel = e.Handled = true;
				return;
			}
		}

		/// <summary>
		/// Removes event handlers from the <see cref="MaskedTextBox"/>.
		/// </summary>
		/// <param name="oldTemplate">The old template.</param>
		/// <param name="newTemplate">The new template.</param>
		protected override void OnTemplateChanged(ControlTemplate oldTemplate, ControlTemplate newTemplate) {
			base.OnTemplateChanged(oldTemplate, newTemplate);

			if (this.MaskedTextBox != null) {
        this.MaskedTextBox.IsMatchedTerminallyChanged -= new EventHandler<BooleanPropertyChangedRoutedEventArgs>(OnMaskedTextBoxIsMatchedTerminallyChanged);
        this.MaskedTextBox.TextChanging -= new EventHandler<StringPropertyChangingRoutedEventArgs>(OnMaskedTextBoxTextChanging);
        this.MaskedTextBox.TextChanged -= new EventHandler<StringPropertyChangedRoutedEventArgs>(OnMaskedTextBoxTextChanged);

				this.MaskedTextBox = null;
			}
		}

		/// <summary>
		/// Raises the <see cref="UIElement.TextInput"/> event.
		/// </summary>
		/// <param name="e">A <see cref="TextCompositionEventArgs"/> that contains the event data.</param>
		protected override void OnTextInput(TextCompositionEventArgs e) {
			base.OnTextInput(e);

			if (!e.Handled) {
				e.Handled = true;

				string text = e.Text ?? string.Empty;
				if (1 == text.Length) {
					string moveFocusCharacters = this.MoveFocusCharacters;
					if (!string.IsNullOrEmpty(moveFocusCharacters)) {
						if (-1 != moveFocusCharacters.IndexOf(text[0]))
							((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the spin behavior to use.
		/// The default value is <c>SpinBehavior.NoWrap</c>.
		/// </summary>
		/// <value>
		/// A SpinBehavior.  The default value is <c>SpinBehavior.NoWrap</c>.
		/// </value>
		public SpinBehavior SpinBehavior {
			get { return (SpinBehavior)this.GetValue(SpinBehaviorProperty); }
			set { this.SetValue(SpinBehaviorProperty, value); }
		}

	}
}
