using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using QuaneniaSoftware.Products;
using QuaneniaSoftware.Products.Editors;
using QuaneniaSoftware.Windows.Data;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
	/// <summary>
	/// Represents a text box base.
	/// </summary>
	[TemplatePart(Name = "PART_TextViewLayer", Type = typeof(TextViewLayer))]
	[TemplatePart(Name = "PART_ScrollViewer", Type = typeof(TextViewLayer))]
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "The contained disposable object is disposed on unload.")]
	public abstract class TextBoxBase : Control, IFocusableElement {

		// Constants
		private const string ScrollViewerPartName = "PART_ScrollViewer";
		private const string TextViewLayerPartName = "PART_TextViewLayer";
		internal static char[] lineDelimiters = new char[] {'\n', '\r', '\x000B', '\x000C', '\x0085', '\x2028', '\x2029', '\x001b'};

		// Event Handlers
		private void OnLoaded(object sender, RoutedEventArgs e) {
			// Register parts
			this.RegisterParts();

			// Create a license token
			licenseToken = new EditorsLicenseToken(this);
		}
		private void OnPartGroupPropertyChanged(object sender, BooleanPropertyChangedRoutedEventArgs e) {
			this.CoerceValue(IsCaretVisibleProperty);
			this.CoerceValue(IsSelectionVisibleProperty);
		}

		// Private
		private void RegisterParts() {
			// Unregister parts
			this.UnregisterParts();

			this.PartGroup = VisualTreeHelperExtended.GetAncestor(this, typeof(PartGroup)) as PartGroup;
			if (this.PartGroup != null) {
				this.PartGroup.IsSelectableChanged += new EventHandler<BooleanPropertyChangedRoutedEventArgs>(this.OnPartGroupPropertyChanged);
				this.PartGroup.IsSelectedChanged += new EventHandler<BooleanPropertyChangedRoutedEventArgs>(this.OnPartGroupPropertyChanged);
			}
		}
		/// <summary>
		/// Deletes the specified amount of text.
		/// </summary>
		/// <param name="startIndex">The insertion-point relative start offset.</param>
		/// <param name="length">The length.</param>
		/// <returns>
		/// <c>true</c> if the text was deleted; otherwise, <c>false</c>.
		/// </returns>
		protected bool DeleteText(int startIndex, int length) {
			return this.ReplaceText(startIndex, length, null);
		}
		private bool DoReplace(string text) {
			text = TextBoxBase.GetFirstLine(text);
			if (string.IsNullOrEmpty(text)) return false;

			// Outside of a part, the input is consumed even when it was rejected
			if (!this.ReplaceText(this.SelectionFirstIndex, this.SelectionLength, text) && !this.isFocusedElement)
				return false;

			this.isSelectAllActive = false;
			return true;
		}
		/// <summary>
		/// Gets the next caret index that is not contained in a protected region of text.
		/// </summary>
		/// <param name="caretIndex">The index at which to start searching.</param>
		/// <param name="length">The number of characters to travel.</param>
		/// <returns>The next caret index value that is not contained in a protected region of text.</returns>
		protected int GetNextCaretIndex(int caretIndex, int length) {
			return this.GetNextCaretIndex(caretIndex, length, true);
		}
		/// <summary>
		/// Gets the next caret index that is not contained in a protected region of text.
		/// </summary>
		/// <param name="caretIndex">The index at which to start searching.</param>
		/// <param name="length">The number of characters to travel.</param>
		/// <param name="editableOnly">Only search editable locations.</param>
		/// <returns>The next caret index value that is not contained in a protected region of text.</returns>
		protected int GetNextCaretIndex(int caretIndex, int length, bool editableOnly) {
			while (length > 0) {
				caretIndex = this.TextView.GetNextCaretIndex(caretIndex, editableOnly);
				length--;
			}
			return caretIndex;
		}
		private bool DoCopySelection() {
			if (this.SelectionLength == 0) return false;
			if (this.IsPartGroupSelected && !this.PartHasPendingChanges) return false;

			string s;
			if (!this.GetSelectedText(out s) || string.IsNullOrEmpty(s)) return false;

			// Copy
			var dataStore = ClipboardAccessor.CreateDataStore();
			if (dataStore == null) return false;
			dataStore.SetData(DataFormats.UnicodeText, s, true);
			dataStore.SetData(DataFormats.Text, s, true);
			ClipboardAccessor.SetDataStore(dataStore);
			return true;
		}
		private static string GetFirstLine(string text) {
			int index;
			if (string.IsNullOrEmpty(text)) return text;
			index = text.IndexOf(Environment.NewLine, StringComparison.Ordinal);
			if (index >= 0) {
				text = text.Substring(0, index);
			}
			index = text.IndexOfAny(TextBoxBase.lineDelimiters);
			if (index >= 0) {
				text = text.Substring(0, index);
			}
			return text;
		}

		/// <summary>
		/// Returns the caret index at the specified point.  A negative value indicates that it was not found.
		/// </summary>
		/// <param name="pt">A point.</param>
		/// <returns>The caret index at the specified point, or a negative number if it was not found.</returns>
		protected virtual int GetCaretIndexAtPoint(Point pt) {
			var textView = this.TextView;
			if (textView != null)
				return textView.GetCaretIndexFromOffset(new Point(0, 0), pt.X);
			return -1;
		}
		
		/// <summary>
		/// When overridden in a derived class, returns the selected text, if any.
		/// </summary>
		/// <param name="text">The selected text, if any.</param>
		/// <returns>
		/// <c>true</c> if text was selected and returned; otherwise, <c>false</c>.
		/// </returns>
		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "0#")]
		protected virtual bool GetSelectedText(out string text) {
			text = null;
			return false;
		}
		
		/// <summary>
		/// Returns whether or not the entire text has been selected.
		/// </summary>
		private bool IsAllTextSelected {
			get {
				if (this.TextView.CaretMaximum != 0) {
					return (this.SelectionLength == (this.TextView.CaretMaximum - this.TextView.CaretMinimum));
				}
				return false;
			}
		}

		private bool IsPartGroupSelected {
			get {
				if (this.PartGroup == null) return false;
				if (this.PartGroup.IsSelectable) return this.PartGroup.IsSelected;
				return false;
			}
		}
		private static void OnCaretIndex_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			TextBoxBase textBoxBase = (TextBoxBase)sender;
			textBoxBase.UpdateCaretIndex(IndexSource.Caret);
		}
		private static object OnCaretIndex_CoerceValue(DependencyObject sender, object value) {
			TextBoxBase textBoxBase = (TextBoxBase)sender;
			var textView = textBoxBase.TextView;
			if (textView != null) {
				return textView.CoerceCaretIndex((int)value);
			}
			return value;
		}
		private static void OnForeground_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			TextBoxBase textBoxBase = (TextBoxBase)sender;
			textBoxBase.UpdateTextView();
		}
		private static void OnFont_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			TextBoxBase textBoxBase = (TextBoxBase)sender;
			textBoxBase.UpdateTextView();
		}
		private static object OnIsCaretVisible_CoerceValue(DependencyObject sender, object value) {
			TextBoxBase textBoxBase = (TextBoxBase)sender;
			if (!(bool)value) return value;

			// Only show the caret if the control has keyboard focus and no text is selected
			if ((textBoxBase.SelectionLength != 0) || !textBoxBase.IsKeyboardFocusWithin) return false;

			// Don't show the caret while the parent part group is selected
			return !textBoxBase.IsPartGroupSelected;
		}
		private static object OnIsSelectionVisible_CoerceValue(DependencyObject sender, object value) {
			TextBoxBase textBoxBase = (TextBoxBase)sender;
			if (!(bool)value) return value;

			// Only show the selection if the control has keyboard focus
			if (!textBoxBase.IsKeyboardFocusWithin) return false;

			// Don't show the selection while the parent part group is selected
			return !textBoxBase.IsPartGroupSelected;
		}
		private static object OnSelectionEndIndex_CoerceValue(DependencyObject sender, object value) {
			TextBoxBase textBoxBase = (TextBoxBase)sender;
			var textView = textBoxBase.TextView;
			if (textView != null) {
				return textView.CoerceCaretIndex((int)value);
			}
			return value;
		}
		private static object OnSelectionFirstIndex_CoerceValue(DependencyObject sender, object value) {
			TextBoxBase textBoxBase = (TextBoxBase)sender;
			var textView = textBoxBase.TextView;
			if (textView != null) {
				return textView.CoerceCaretIndex((int)value);
			}
			return value;
		}
		private static void OnSelectionFirstIndex_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			TextBoxBase textBoxBase = (TextBoxBase)sender;
			textBoxBase.CoerceValue(SelectionLengthProperty);
			textBoxBase.UpdateCaretIndex(IndexSource.SelectionFirst);
		}
		private static object OnSelectionLength_CoerceValue(DependencyObject sender, object value) {
			TextBoxBase textBoxBase = (TextBoxBase)sender;
			var textView = textBoxBase.TextView;
			if (textView != null) {
				return textView.CoerceCaretIndex(textBoxBase.SelectionFirstIndex + (int)value) - textBoxBase.SelectionFirstIndex;
			}
			return value;
		}
		private static void OnSelectionLength_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			TextBoxBase textBoxBase = (TextBoxBase)sender;
			textBoxBase.CoerceValue(IsCaretVisibleProperty);
			textBoxBase.UpdateCaretIndex(IndexSource.SelectionFirst);
		}
		private static void OnSelectionEndIndex_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			TextBoxBase textBoxBase = (TextBoxBase)sender;
			textBoxBase.UpdateCaretIndex(IndexSource.SelectionRange);
		}
		private static object OnSelectionStartIndex_CoerceValue(DependencyObject sender, object value) {
			TextBoxBase textBoxBase = (TextBoxBase)sender;
			var textView = textBoxBase.TextView;
			if (textView != null) {
				return textView.CoerceCaretIndex((int)value);
			}
			return value;
		}
		private static void OnSelectionStartIndex_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			TextBoxBase textBoxBase = (TextBoxBase)sender;
			textBoxBase.UpdateCaretIndex(IndexSource.SelectionRange);
		}
		private void OnUnloaded(object sender, RoutedEventArgs e) {
			// Unregister parts
			this.UnregisterParts();
			
			if (licenseToken != null) {
				licenseToken.Dispose();
				licenseToken = null;
			}
		}
		/// <summary>
		/// Gets a value indicating whether the part has pending changes.
		/// </summary>
		private bool PartHasPendingChanges {
			get {
				IPartStatus partStatus = VisualTreeHelperExtended.GetAncestor(this, typeof(IPartStatus)) as IPartStatus;
				if (partStatus != null) return partStatus.HasPendingChanges;
				return false;
			}
		}
		/// <summary>
		/// Replaces the specified amount of text.
		/// </summary>
		/// <param name="startIndex">The insertion-point relative start offset.</param>
		/// <param name="length">The length.</param>
		/// <param name="text">The replacement text.</param>
		/// <returns>
		/// <c>true</c> if the text was replaced; otherwise, <c>false</c>.
		/// </returns>
		protected abstract bool ReplaceText(int startIndex, int length, string text);
		/// <summary>
		/// Selects the entire set of text.
		/// </summary>
		public void SelectAll() {
			int caretIndex;
			int caretMaximum;
			this.isSelectAllActive = true;
			this.suppressSelectionEvents = true;
			try {
				if ((this.PartGroup != null) && this.PartGroup.IsSelectable) {
					this.PartGroup.IsSelected = false;
				}
				var textView = this.TextView;
				if (textView != null) {
					caretIndex = textView.CaretMinimum;
					caretMaximum = textView.CaretMaximum - textView.CaretMinimum;
					if ((caretIndex != this.SelectionFirstIndex) || (caretMaximum != this.SelectionLength)) {
						this.SelectionFirstIndex = textView.CaretMinimum;
						this.SelectionLength = textView.CaretMaximum - textView.CaretMinimum;
					}
					else this.UpdateCaretIndex(IndexSource.SelectionFirst);
				}
			}
			finally {
				this.suppressSelectionEvents = false;
			}
		}
		/// <summary>
		/// Sets the selected text, if any.
		/// </summary>
		/// <param name="text">The text to use, if any.</param>
		/// <returns>
		/// <c>true</c> if text was replaced; otherwise, <c>false</c>.
		/// </returns>
		protected virtual bool SetSelectedText(string text) {
			return this.ReplaceText(this.SelectionFirstIndex, this.SelectionLength, text);
		}
		/// <summary>
		/// Shows the about window for the product.
		/// </summary>
		public void ShowAboutWindow() {
			if (licenseToken != null) licenseToken.ShowAboutWindow();
		}
		/// <summary>
		/// Sets the caret index without changing the selection range.
		/// </summary>
		/// <param name="caretIndex">The caret index to set.</param>
		protected void SetCaretIndex(int caretIndex) {
			if (caretIndex != this.CaretIndex) {
				this.CaretIndex = caretIndex;
			} else this.UpdateCaretIndex(IndexSource.Caret);
		}
		private void UpdateCaretIndex(IndexSource indexSource) {
			if (this.suppressCaretIndexUpdate) return;
			try {
				this.suppressCaretIndexUpdate = true;
				switch (indexSource) {
					case IndexSource.Caret:
						int caretIndex = this.CaretIndex;
						this.SelectionStartIndex = caretIndex;
						this.SelectionFirstIndex = caretIndex;
						this.SelectionEndIndex = caretIndex;
						this.SelectionLength = 0;
						break;
					case IndexSource.SelectionFirst:
						this.CaretIndex = this.SelectionFirstIndex;
						this.SelectionStartIndex = this.SelectionFirstIndex;
						this.SelectionEndIndex = this.SelectionFirstIndex + this.SelectionLength;
						break;
					case IndexSource.SelectionRange:
						int s = this.SelectionStartIndex;
						int e = this.SelectionEndIndex;
						if (s > e) {
							int t = s; s = e; e = t;
						}
						this.SelectionFirstIndex = s;
						this.SelectionLength = e - s;
						this.CaretIndex = this.SelectionEndIndex;
						break;
				}

				// Any selection change outside of SelectAll ends the select-all state
				if (!this.suppressSelectionEvents)
					this.isSelectAllActive = false;

				if (this.PartGroup != null) {
					if (this.PartGroup.IsExclusive && this.IsAllTextSelected)
						this.PartGroup.IsSelected = true;
					else if (this.PartGroup.IsSelectable)
						this.PartGroup.IsSelected = false;
				}
			}
			finally {
				this.suppressCaretIndexUpdate = false;
			}
		}
		private void UnregisterParts() {
			if (this.PartGroup != null) {
				this.PartGroup.IsSelectableChanged -= new EventHandler<BooleanPropertyChangedRoutedEventArgs>(this.OnPartGroupPropertyChanged);
				this.PartGroup.IsSelectedChanged -= new EventHandler<BooleanPropertyChangedRoutedEventArgs>(this.OnPartGroupPropertyChanged);
				this.PartGroup = null;
			}
		}
		/// <summary>
		/// When overridden in a derived class, updates the TextView to reflect the current state of the TextBox.
		/// </summary>
		protected abstract void UpdateTextView();
		#region IndexSource Enumeration

		private enum IndexSource {
			Caret,
			SelectionFirst,
			SelectionRange
		}

		#endregion

		#region Private Members

		private ScrollViewer scrollViewer;
		private PartGroup PartGroup;
		private bool suppressCaretIndexUpdate;
		private bool suppressSelectionEvents;
		private bool mouseDown;
		private Point mouseDownPosition;
		private bool isSelectAllActive;
		private QuaneniaLicenseToken licenseToken;

		#endregion // Private Members

		#region Registration

		private static readonly DependencyPropertyKey TextViewPropertyKey = DependencyProperty.RegisterReadOnly("TextView", typeof(ITextView), typeof(TextBoxBase), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnTextViewPropertyChanged)));

		/// <summary>
		/// Gets the CaretIndex dependency property.
		/// </summary>
		/// <value>The CaretIndex dependency property.</value>
		public static readonly DependencyProperty CaretIndexProperty = CaretLayer.CaretIndexProperty.AddOwner(typeof(TextBoxBase), new FrameworkPropertyMetadata((int)0, new PropertyChangedCallback(OnCaretIndex_PropertyChanged), new CoerceValueCallback(OnCaretIndex_CoerceValue)));
		/// <summary>
		/// Gets the IsAutoSelectAllEnabled dependency property.
		/// </summary>
		/// <value>The IsAutoSelectAllEnabled dependency property.</value>
		public static readonly DependencyProperty IsAutoSelectAllEnabledProperty = DependencyProperty.Register("IsAutoSelectAllEnabled", typeof(bool), typeof(TextBoxBase), new FrameworkPropertyMetadata((bool)false));
		/// <summary>
		/// Gets the IsCaretVisible dependency property.
		/// </summary>
		/// <value>The IsCaretVisible dependency property.</value>
		public static readonly DependencyProperty IsCaretVisibleProperty = DependencyProperty.Register("IsCaretVisible", typeof(bool), typeof(TextBoxBase), new FrameworkPropertyMetadata((bool)true, null, new CoerceValueCallback(OnIsCaretVisible_CoerceValue)));
		/// <summary>
		/// Gets the IsReadOnly dependency property.
		/// </summary>
		/// <value>The IsReadOnly dependency property.</value>
		public static readonly DependencyProperty IsReadOnlyProperty = System.Windows.Controls.Primitives.TextBoxBase.IsReadOnlyProperty.AddOwner(typeof(TextBoxBase));
		/// <summary>
		/// Gets the IsSelectionVisible dependency property.
		/// </summary>
		/// <value>The IsSelectionVisible dependency property.</value>
		public static readonly DependencyProperty IsSelectionVisibleProperty = DependencyProperty.Register("IsSelectionVisible", typeof(bool), typeof(TextBoxBase), new FrameworkPropertyMetadata((bool)true, null, new CoerceValueCallback(OnIsSelectionVisible_CoerceValue)));
		/// <summary>
		/// Gets the SelectionEndIndex dependency property.
		/// </summary>
		/// <value>The SelectionEndIndex dependency property.</value>
		public static readonly DependencyProperty SelectionEndIndexProperty = DependencyProperty.Register("SelectionEndIndex", typeof(int), typeof(TextBoxBase), new FrameworkPropertyMetadata((int)0, new PropertyChangedCallback(OnSelectionEndIndex_PropertyChanged), new CoerceValueCallback(OnSelectionEndIndex_CoerceValue)), new ValidateValueCallback(ValidationHelper.ValidateInt32IsPositive));
		/// <summary>
		/// Gets the SelectionFirstIndex dependency property.
		/// </summary>
		/// <value>The SelectionFirstIndex dependency property.</value>
		public static readonly DependencyProperty SelectionFirstIndexProperty = SelectionLayer.SelectionFirstIndexProperty.AddOwner(typeof(TextBoxBase), new FrameworkPropertyMetadata((int)0, new PropertyChangedCallback(OnSelectionFirstIndex_PropertyChanged), new CoerceValueCallback(OnSelectionFirstIndex_CoerceValue)));
		/// <summary>
		/// Gets the SelectionLength dependency property.
		/// </summary>
		/// <value>The SelectionLength dependency property.</value>
		public static readonly DependencyProperty SelectionLengthProperty = SelectionLayer.SelectionLengthProperty.AddOwner(typeof(TextBoxBase), new FrameworkPropertyMetadata((int)0, new PropertyChangedCallback(OnSelectionLength_PropertyChanged), new CoerceValueCallback(OnSelectionLength_CoerceValue)));
		/// <summary>
		/// Gets the SelectionStartIndex dependency property.
		/// </summary>
		/// <value>The SelectionStartIndex dependency property.</value>
		public static readonly DependencyProperty SelectionStartIndexProperty = DependencyProperty.Register("SelectionStartIndex", typeof(int), typeof(TextBoxBase), new FrameworkPropertyMetadata((int)0, new PropertyChangedCallback(OnSelectionStartIndex_PropertyChanged), new CoerceValueCallback(OnSelectionStartIndex_CoerceValue)), new ValidateValueCallback(ValidationHelper.ValidateInt32IsPositive));
		/// <summary>
		/// Gets the TextViewProperty dependency property.
		/// </summary>
		/// <value>The TextViewProperty dependency property.</value>
		public static readonly DependencyProperty TextViewProperty = TextViewPropertyKey.DependencyProperty;

		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static TextBoxBase() {
			
			// Override the metadata of some existing properties
			FrameworkElement.CursorProperty.OverrideMetadata(typeof(TextBoxBase), new FrameworkPropertyMetadata(Cursors.IBeam));
			UIElement.FocusableProperty.OverrideMetadata(typeof(TextBoxBase), new FrameworkPropertyMetadata(true));
			Control.ForegroundProperty.OverrideMetadata(typeof(TextBoxBase), new FrameworkPropertyMetadata(TextElement.ForegroundProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnForeground_PropertyChanged)));
			Control.IsTabStopProperty.OverrideMetadata(typeof(TextBoxBase), new FrameworkPropertyMetadata(true));
			
			Control.FontFamilyProperty.OverrideMetadata(typeof(TextBoxBase), new FrameworkPropertyMetadata(TextElement.FontFamilyProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnFont_PropertyChanged)));
			Control.FontStretchProperty.OverrideMetadata(typeof(TextBoxBase), new FrameworkPropertyMetadata(TextElement.FontStretchProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnFont_PropertyChanged)));
			Control.FontStyleProperty.OverrideMetadata(typeof(TextBoxBase), new FrameworkPropertyMetadata(TextElement.FontStyleProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnFont_PropertyChanged)));
			Control.FontWeightProperty.OverrideMetadata(typeof(TextBoxBase), new FrameworkPropertyMetadata(TextElement.FontWeightProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnFont_PropertyChanged)));
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="TextBoxBase"/> class.
		/// </summary>
		protected TextBoxBase() : base() {

			// Copy
			this.InputBindings.Add(new KeyBinding(ApplicationCommands.Copy, Key.C, (ModifierKeys.Control)));
			this.CommandBindings.Add(new CommandBinding(
				ApplicationCommands.Copy,
				new ExecutedRoutedEventHandler(this.OnExecutedCommand),
				new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)
			));

			// Cut
			this.InputBindings.Add(new KeyBinding(ApplicationCommands.Cut, Key.X, (ModifierKeys.Control)));
			this.CommandBindings.Add(new CommandBinding(
				ApplicationCommands.Cut,
				new ExecutedRoutedEventHandler(this.OnExecutedCommand),
				new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)
			));

			// Delete
			this.InputBindings.Add(new KeyBinding(ApplicationCommands.Delete, Key.Delete, (ModifierKeys.None)));
			this.CommandBindings.Add(new CommandBinding(
				ApplicationCommands.Delete,
				new ExecutedRoutedEventHandler(this.OnExecutedCommand),
				new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)
			));

			// Paste
			this.CommandBindings.Add(new CommandBinding(
				ApplicationCommands.Paste,
				new ExecutedRoutedEventHandler(this.OnExecutedCommand),
				new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)
			));

			// Backspace
			this.InputBindings.Add(new KeyBinding(EditCommands.Backspace, Key.Back, (ModifierKeys.None)));
			this.CommandBindings.Add(new CommandBinding(
				EditCommands.Backspace,
				new ExecutedRoutedEventHandler(this.OnExecutedCommand),
				new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)
			));
			
			// Paste from clipboard - a replacement for Paste bound to Ctrl+V
			this.InputBindings.Add(new KeyBinding(EditCommands.PasteFromClipboard, Key.V, (ModifierKeys.Control)));
			this.CommandBindings.Add(new CommandBinding(
				EditCommands.PasteFromClipboard,
				new ExecutedRoutedEventHandler(this.OnExecutedCommand),
				new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)
			));

			// Move left
			this.InputBindings.Add(new KeyBinding(EditCommands.MoveLeft, Key.Left, (ModifierKeys.None)));
			this.CommandBindings.Add(new CommandBinding(
				EditCommands.MoveLeft,
				new ExecutedRoutedEventHandler(this.OnExecutedCommand),
				new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)
			));
			
			// Move right
			this.InputBindings.Add(new KeyBinding(EditCommands.MoveRight, Key.Right, (ModifierKeys.None)));
			this.CommandBindings.Add(new CommandBinding(
				EditCommands.MoveRight,
				new ExecutedRoutedEventHandler(this.OnExecutedCommand),
				new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)
			));

			// Move to line end
			this.InputBindings.Add(new KeyBinding(EditCommands.MoveToLineEnd, Key.End, (ModifierKeys.None)));
			this.CommandBindings.Add(new CommandBinding(
				EditCommands.MoveToLineEnd,
				new ExecutedRoutedEventHandler(this.OnExecutedCommand),
				new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)
			));

			// Move to line start
			this.InputBindings.Add(new KeyBinding(EditCommands.MoveToLineStart, Key.Home, (ModifierKeys.None)));
			this.CommandBindings.Add(new CommandBinding(
				EditCommands.MoveToLineStart,
				new ExecutedRoutedEventHandler(this.OnExecutedCommand),
				new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)
			));

			// Select all
			this.InputBindings.Add(new KeyBinding(EditCommands.SelectAll, Key.A, (ModifierKeys.Control)));
			this.CommandBindings.Add(new CommandBinding(
				EditCommands.SelectAll,
				new ExecutedRoutedEventHandler(this.OnExecutedCommand),
				new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)
			));
			
			// Select left
			this.InputBindings.Add(new KeyBinding(EditCommands.SelectLeft, Key.Left, (ModifierKeys.Shift)));
			this.CommandBindings.Add(new CommandBinding(
				EditCommands.SelectLeft,
				new ExecutedRoutedEventHandler(this.OnExecutedCommand),
				new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)
			));
			
			// Select right
			this.InputBindings.Add(new KeyBinding(EditCommands.SelectRight, Key.Right, (ModifierKeys.Shift)));
			this.CommandBindings.Add(new CommandBinding(
				EditCommands.SelectRight,
				new ExecutedRoutedEventHandler(this.OnExecutedCommand),
				new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)
			));

			// Select to line end
			this.InputBindings.Add(new KeyBinding(EditCommands.SelectToLineEnd, Key.End, (ModifierKeys.Shift)));
			this.CommandBindings.Add(new CommandBinding(
				EditCommands.SelectToLineEnd,
				new ExecutedRoutedEventHandler(this.OnExecutedCommand),
				new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)
			));

			// Select to line start
			this.InputBindings.Add(new KeyBinding(EditCommands.SelectToLineStart, Key.Home, (ModifierKeys.Shift)));
			this.CommandBindings.Add(new CommandBinding(
				EditCommands.SelectToLineStart,
				new ExecutedRoutedEventHandler(this.OnExecutedCommand),
				new CanExecuteRoutedEventHandler(this.OnCanExecuteCommand)
			));

			// Ensure the caret is visible
			this.CoerceValue(IsCaretVisibleProperty);

			// Ensure the selection is visible
			this.CoerceValue(IsSelectionVisibleProperty);

			// Attach to loaded/unloaded events
			this.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(this.OnLoaded));
			this.AddHandler(FrameworkElement.UnloadedEvent, new RoutedEventHandler(this.OnUnloaded));

			// Register the themes if hosted in a browser
			if (BrowserInteropHelper.IsBrowserHosted) {
				new Editors.Themes.EditorsAssemblyThemedResourceDictionaryRegistrar().Register();
			}
		}

		#region Event Handlers, Dependency Property Changed, Command Handlers, and Method Overrides

		private bool isFocusedElement = true;

		/// <summary>
		/// Moves the focus to this control and places the caret at the start of the text.
		/// </summary>
		/// <returns><c>true</c> if focus was moved; otherwise, <c>false</c>.</returns>
		public bool FocusFromLeft() {
			if (this.Focus()) {
				this.SetCaretIndex(this.TextView.CaretMinimum);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Moves the focus to this control and places the caret at the end of the text.
		/// </summary>
		/// <returns><c>true</c> if focus was moved; otherwise, <c>false</c>.</returns>
		public bool FocusFromRight() {
			if (this.Focus()) {
				this.SetCaretIndex(this.TextView.CaretMaximum);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Occurs when the specified command may execute.
		/// </summary>
		/// <param name="sender">The object the event came from.</param>
		/// <param name="e">A <see cref="CanExecuteRoutedEventArgs"/> describing this event.</param>
		[SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		protected virtual void OnCanExecuteCommand(object sender, CanExecuteRoutedEventArgs e) {
			if ((ApplicationCommands.Copy == e.Command) || (ApplicationCommands.Cut == e.Command)) {
				if (this.PartGroup == null) {
					e.CanExecute = (0 != this.SelectionLength);
					e.Handled = true;
				}
				// Only handle when the part group is not selected or has pending changes, and there is a selection
				else if ((!this.IsPartGroupSelected || this.PartHasPendingChanges) && (this.SelectionLength != 0)) {
					e.CanExecute = true;
					e.Handled = true;
				}
			}

			else if (ApplicationCommands.Delete == e.Command) {
				// A selected part group that is not exclusive handles the command itself
				if (this.IsPartGroupSelected && !this.PartGroup.IsExclusive) return;
				e.CanExecute = (this.CaretIndex < this.TextView.CaretMaximum) || (0 != this.SelectionLength);
				e.Handled = true;
			}

			else if ((ApplicationCommands.Paste == e.Command) || (EditCommands.PasteFromClipboard == e.Command)) {
				if (!this.IsPartGroupSelected) {
					e.CanExecute = true;
					e.Handled = true;
				}
			}

			else if (EditCommands.Backspace == e.Command) {
				// A selected part group that is not exclusive handles the command itself
				if (this.IsPartGroupSelected && !this.PartGroup.IsExclusive) return;
				e.CanExecute = (this.CaretIndex != this.TextView.CaretMinimum) || (0 != this.SelectionLength);
				e.Handled = true;
			}

			else if (EditCommands.MoveLeft == e.Command) {
				e.Handled = (e.CanExecute = (this.CaretIndex > this.TextView.CaretMinimum) || (0 != this.SelectionLength));
			}

			else if (EditCommands.MoveRight == e.Command) {
				e.Handled = (e.CanExecute = (this.CaretIndex < this.TextView.CaretMaximum) || (0 != this.SelectionLength));
			}

			else if (EditCommands.MoveToLineEnd == e.Command) {
				e.CanExecute = true;
				e.Handled = true;
			}

			else if (EditCommands.MoveToLineStart == e.Command) {
				e.CanExecute = true;
				e.Handled = true;
			}

			else if (EditCommands.SelectAll == e.Command) {
				e.CanExecute = true;
				e.Handled = true;
			}

			else if (EditCommands.SelectLeft == e.Command) {
				e.CanExecute = this.SelectionEndIndex > this.TextView.CaretMinimum;
				e.Handled = true;
			}

			else if (EditCommands.SelectRight == e.Command) {
				e.CanExecute = this.SelectionEndIndex < this.TextView.CaretMaximum;
				e.Handled = true;
			}

			else if (EditCommands.SelectToLineEnd == e.Command) {
				e.CanExecute = this.SelectionEndIndex < this.TextView.CaretMaximum;
				e.Handled = true;
			}

			else if (EditCommands.SelectToLineStart == e.Command) {
				e.CanExecute = this.SelectionEndIndex > this.TextView.CaretMinimum;
				e.Handled = true;
			}
		}

		/// <summary>
		/// Occurs when the specified command is executed.
		/// </summary>
		/// <param name="sender">The object the event came from.</param>
		/// <param name="e">A <see cref="ExecutedRoutedEventArgs"/> describing this event.</param>
		[SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		protected virtual void OnExecutedCommand(object sender, ExecutedRoutedEventArgs e) {
			var textView = this.TextView;
			
			if (ApplicationCommands.Cut == e.Command) {
				if (!this.IsPartGroupSelected || this.PartHasPendingChanges) {
					e.Handled = this.DoCopySelection();
					if (e.Handled) this.SetSelectedText(string.Empty);
				}
				else e.Handled = this.PartGroup.Cut();
			}

			else if (ApplicationCommands.Copy == e.Command) {
				if (!this.IsPartGroupSelected || this.PartHasPendingChanges)
					e.Handled = this.DoCopySelection();
				else e.Handled = this.PartGroup.Copy();
			}

			else if (ApplicationCommands.Delete == e.Command) {
				// A selected part group that is not exclusive handles the command itself
				if (this.IsPartGroupSelected && !this.PartGroup.IsExclusive) return;

				if (this.SelectionLength != 0) e.Handled = this.DeleteText(this.SelectionFirstIndex, this.SelectionLength);
				else if (this.CaretIndex < textView.CaretMaximum) e.Handled = this.DeleteText(this.CaretIndex, 1);
			}

			else if ((ApplicationCommands.Paste == e.Command) || (EditCommands.PasteFromClipboard == e.Command)) {
				if (!this.IsPartGroupSelected) {
					var dataStore = ClipboardAccessor.GetDataStore();
					if (dataStore != null) {
						if (dataStore.ContainsData(DataFormats.UnicodeText)) e.Handled = this.SetSelectedText(dataStore.GetData(DataFormats.UnicodeText) as string);
						else if (dataStore.ContainsData(DataFormats.Text)) e.Handled = this.SetSelectedText(dataStore.GetData(DataFormats.Text) as string);
					}
				}
			}

			else if (EditCommands.Backspace == e.Command) {
				// A selected part group that is not exclusive handles the command itself
				if (this.IsPartGroupSelected && !this.PartGroup.IsExclusive) return;

				if (this.SelectionLength != 0) {
					e.Handled = this.DeleteText(this.SelectionFirstIndex, this.SelectionLength);
				}
				else {
					var backspaceCaretIndex = this.CaretIndex;
					if (backspaceCaretIndex != this.TextView.CaretMinimum) {
						backspaceCaretIndex = this.TextView.GetBackspaceCaretIndex(backspaceCaretIndex);
						e.Handled = this.DeleteText(backspaceCaretIndex, 1);
					}
				}
			}

			else if (EditCommands.MoveLeft == e.Command) {
				if (this.SelectionLength != 0) {
					e.Handled = true;
					this.SetCaretIndex(this.SelectionFirstIndex);
				}
				else if (this.CaretIndex > textView.CaretMinimum) {
					e.Handled = true;
					this.CaretIndex = textView.GetPreviousCaretIndex(this.CaretIndex, true);
				}
			}

			else if (EditCommands.MoveRight == e.Command) {
				if (this.SelectionLength != 0) {
					e.Handled = true;
					this.SetCaretIndex(this.SelectionFirstIndex + this.SelectionLength);
				}
				else if (this.CaretIndex < textView.CaretMaximum) {
					e.Handled = true;
					this.CaretIndex = textView.GetNextCaretIndex(this.CaretIndex, true);
				}
			}

			else if (EditCommands.MoveToLineEnd == e.Command) {
				e.Handled = true;
				if ((this.CaretIndex != textView.CaretMaximum) || (this.SelectionLength != 0)) {
					this.SetCaretIndex(textView.CaretMaximum);
				}
				else if (!textView.IsEditable(this.CaretIndex)) {
					this.CaretIndex = textView.GetPreviousCaretIndex(this.CaretIndex, true);
				}
			}

			else if (EditCommands.MoveToLineStart == e.Command) {
				e.Handled = true;
				if ((this.CaretIndex != textView.CaretMinimum) || (this.SelectionLength != 0)) {
					this.SetCaretIndex(textView.CaretMinimum);
				}
				else if (!textView.IsEditable(this.CaretIndex)) {
					this.CaretIndex = textView.GetNextCaretIndex(this.CaretIndex, true);
				}
			}

			else if (EditCommands.SelectAll == e.Command) {
				e.Handled = true;
				if ((this.PartGroup != null) && this.PartGroup.IsSelectable && this.IsAllTextSelected) {
					// Toggle the part group selection once all text is selected
					if (!this.PartGroup.IsExclusive || !this.PartGroup.IsSelected)
						this.PartGroup.IsSelected = !this.PartGroup.IsSelected;
				}
				else {
					this.SelectAll();
				}
			}

			else if (EditCommands.SelectLeft == e.Command) {
				if (this.SelectionEndIndex > textView.CaretMinimum) {
					e.Handled = true;
					this.SelectionEndIndex = textView.GetPreviousCaretIndex(this.SelectionEndIndex, false);
				}
			}

			else if (EditCommands.SelectRight == e.Command) {
				if (this.SelectionEndIndex < textView.CaretMaximum) {
					e.Handled = true;
					this.SelectionEndIndex = textView.GetNextCaretIndex(this.SelectionEndIndex, false);
				}
			}

			else if (EditCommands.SelectToLineEnd == e.Command) {
				if (this.SelectionEndIndex < textView.CaretMaximum) {
					e.Handled = true;
					this.SelectionEndIndex = textView.CaretMaximum;
				}
			}

			else if (EditCommands.SelectToLineStart == e.Command) {
				if (this.SelectionEndIndex > textView.CaretMinimum) {
					e.Handled = true;
					this.SelectionEndIndex = textView.CaretMinimum;
				}
			}
		}
		
		/// <summary>
		/// Called when the <see cref="UIElement.IsKeyboardFocusWithin"/> property changes.
		/// </summary>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> describing the changes.</param>
		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e) {
			if ((this.PartGroup != null) && this.PartGroup.IsSelectable) {
				this.PartGroup.IsSelected = false;
			}

			if ((bool)e.NewValue && this.IsAutoSelectAllEnabled) {
				this.SelectAll();
			}
			else if (this.SelectionLength == 0) {
				var textView = this.TextView;
				if ((textView != null) && !textView.IsEditable(this.CaretIndex)) {
					this.CaretIndex = this.GetNextCaretIndex(this.CaretIndex, 1);
				}
			}

			this.CoerceValue(IsCaretVisibleProperty);
			this.CoerceValue(IsSelectionVisibleProperty);

			base.OnIsKeyboardFocusWithinChanged(e);
		}
		
		/// <summary>
		/// Called when an unhandled <see cref="Keyboard.KeyDownEvent"/> attached event reaches an element in its route that is derived from this class. This method is invoked when the <see cref="Keyboard.KeyDownEvent"/> attached event is not handled.
		/// </summary>
		/// <param name="e">The <see cref="KeyEventArgs"/> that contains the event data. This event data reports details about the key press event.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);

			var key = e.Key;

			// Escape cancels a mouse selection
			if (Key.Escape == key) {
				if (!this.mouseDown) return;
				e.Handled = true;
				this.mouseDown = false;
				this.ReleaseMouseCapture();
				this.CaretIndex = this.CaretIndex;
			}

			// Add
			else if (Key.Add == key) {
				if (e.Handled) return;
				if (!this.DoReplace(Mask.Constants.ReplaceToString)) {
					return;
				}
				e.Handled = true;
			}

			// Subtract
			else if (Key.Subtract == key) {
				if (e.Handled) return;
				if (!this.DoReplace(Mask.Constants.ReplaceToString)) {
					return;
				}
				e.Handled = true;
			}
		}
		
		/// <summary>
		/// Called before the MouseLeftButtonDown event occurs.
		/// </summary>
		/// <param name="e">The event data for the event.</param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
			base.OnMouseLeftButtonDown(e);

			if (e.Handled) return;

			if (!this.IsKeyboardFocusWithin) {
				// Cancel default handler to avoid selecting the entire text, but still set focus
				e.Handled = true;
				this.Focus();
			}

			if (e.ClickCount == 2) {
				e.Handled = true;
				this.SelectAll();
				return;
			}

			Point pt = e.GetPosition(this.TextViewLayer ?? (IInputElement)this);
			int caretIndex = GetCaretIndexAtPoint(pt);

			if (-1 == caretIndex) return;
			e.Handled = true;

			this.SetCaretIndex(caretIndex);
			this.mouseDown = true;
			this.mouseDownPosition = pt;
			this.CaptureMouse();
		}
		
		/// <summary>
		/// Called before the MouseLeftButtonUp event occurs.
		/// </summary>
		/// <param name="e">The event data for the event.</param>
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
			base.OnMouseLeftButtonUp(e);

			if (!this.mouseDown) return;

			this.mouseDown = false;
			this.ReleaseMouseCapture();
		}
		
		/// <summary>
		/// Called before the MouseMove event occurs.
		/// </summary>
		/// <param name="e">The event data for the event.</param>
		protected override void OnMouseMove(MouseEventArgs e) {
			
			base.OnMouseMove(e);

			if (!this.mouseDown) return;

			if (Mouse.Captured != this) {
				this.mouseDown = false;
				return;
			}

			Point pt = e.GetPosition(this.TextViewLayer ?? (IInputElement)this);

			// Ignore changes less than a certain distance
			if (Math.Abs(pt.X - this.mouseDownPosition.X) <= 5) return;

			var textView = this.TextView;
			if (textView != null) {
				int caretIndex = textView.GetCaretIndexFromOffset(new Point(0, 0), pt.X);

				if (-1 == caretIndex) return;
				e.Handled = true;

				this.SelectionEndIndex = caretIndex;
			}
		}
		
		/// <summary>
		/// Called when the control's template changes.
		/// </summary>
		/// <param name="oldTemplate">The old template.</param>
		/// <param name="newTemplate">The new template.</param>
		protected override void OnTemplateChanged(ControlTemplate oldTemplate, ControlTemplate newTemplate) {
			base.OnTemplateChanged(oldTemplate, newTemplate);

			this.ScrollViewer = null;
			
			this.TextViewLayer = null;
		}

		/// <summary>
		/// Occurs when the <see cref="E:System.Windows.UIElement.TextInput"/> event occurs.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnTextInput(TextCompositionEventArgs e) {
			base.OnTextInput(e);

			if (e.Handled) return;
			if (!this.DoReplace(e.Text)) {
				return;
			}
			e.Handled = true;
		}
		
		/// <summary>
		/// Called when the control's visual parent changes.
		/// </summary>
		/// <param name="oldParent">Old ancestor in the visual tree.</param>
		protected override void OnVisualParentChanged(DependencyObject oldParent) {
			base.OnVisualParentChanged(oldParent);

			var ancPartGroup = VisualTreeHelperExtended.GetAncestor(this, typeof(Part)) as Part;
			this.isFocusedElement = (null == ancPartGroup);

			if (!this.IsLoaded) return;

			this.RegisterParts();
		}
		/// <summary>
		/// Called when the value of the TextView dependency property changes.
		/// </summary>
		private static void OnTextViewPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			TextBoxBase textBoxBase = (TextBoxBase)sender;

			textBoxBase.CoerceValue(CaretIndexProperty);
			textBoxBase.CoerceValue(SelectionEndIndexProperty);
			textBoxBase.CoerceValue(SelectionFirstIndexProperty);
			textBoxBase.CoerceValue(SelectionLengthProperty);
			textBoxBase.CoerceValue(SelectionStartIndexProperty);
			if (textBoxBase.isSelectAllActive) textBoxBase.SelectAll();
		}
		/// <summary>
		/// Gets or sets the caret as an insertion-point relative offset.
		/// </summary>
		/// <value>A relative caret position.</value>
		public int CaretIndex {
			get { return (int)this.GetValue(CaretIndexProperty); }
			set { this.SetValue(CaretIndexProperty, value); }
		}
		/// <summary>
		/// Gets or sets a value indicating whether the entire text is selected when the control receives keyboard focus.
		/// </summary>
		/// <value><c>true</c> if the entire text is selected when the control receives keyboard focus; otherwise, <c>false</c>.</value>
		public bool IsAutoSelectAllEnabled {
			get { return (bool)this.GetValue(IsAutoSelectAllEnabledProperty); }
			set { this.SetValue(IsAutoSelectAllEnabledProperty, value); }
		}
		/// <summary>
		/// Gets or sets a value indicating whether the caret is shown when the control has keyboard focus.
		/// </summary>
		/// <value><c>true</c> if the caret is visible; otherwise, <c>false</c>.</value>
		public bool IsCaretVisible {
			get { return (bool)this.GetValue(IsCaretVisibleProperty); }
			set { this.SetValue(IsCaretVisibleProperty, value); }
		}
		/// <summary>
		/// Gets or sets a value indicating whether the text can be changed by the user.
		/// </summary>
		/// <value><c>true</c> if the text can be changed by the user; otherwise, <c>false</c>.</value>
		public bool IsReadOnly {
			get { return (bool)this.GetValue(IsReadOnlyProperty); }
			set { this.SetValue(IsReadOnlyProperty, value); }
		}
		/// <summary>
		/// Gets or sets a value indicating whether the selection is shown when the control has keyboard focus.
		/// </summary>
		/// <value><c>true</c> if the selection is visible; otherwise, <c>false</c>.</value>
		public bool IsSelectionVisible {
			get { return (bool)this.GetValue(IsSelectionVisibleProperty); }
			set { this.SetValue(IsSelectionVisibleProperty, value); }
		}
		/// <summary>
		/// Gets or sets the last locator location as an insertion-point relative offset.
		/// </summary>
		/// <value>The last locator location as an insertion-point relative offset.</value>
		public int SelectionEndIndex {
			get { return (int)this.GetValue(SelectionEndIndexProperty); }
			set { this.SetValue(SelectionEndIndexProperty, value); }
		}
		/// <summary>
		/// Gets or sets the first insertion-point relative offset within the text.
		/// </summary>
		/// <value>The first insertion-point relative offset within the text.</value>
		public int SelectionFirstIndex {
			get { return (int)this.GetValue(SelectionFirstIndexProperty); }
			set { this.SetValue(SelectionFirstIndexProperty, value); }
		}
		/// <summary>
		/// Gets or sets the number of insertion-point relative units of text selected.
		/// </summary>
		/// <value>The number of insertion-point relative units of text selected.</value>
		public int SelectionLength {
			get { return (int)this.GetValue(SelectionLengthProperty); }
			set { this.SetValue(SelectionLengthProperty, value); }
		}
		/// <summary>
		/// Gets or sets the first deliniation location as an insertion-point relative offset.
		/// </summary>
		/// <value>The first deliniation location as an insertion-point relative offset.</value>
		public int SelectionStartIndex {
			get { return (int)this.GetValue(SelectionStartIndexProperty); }
			set { this.SetValue(SelectionStartIndexProperty, value); }
		}
		/// <summary>
		/// Gets the ITextView.
		/// </summary>
		/// <value>The ITextView.</value>
		public ITextView TextView {
			get { return (ITextView)this.GetValue(TextViewProperty); }
			protected set { this.SetValue(TextViewPropertyKey, value); }
		}
		/// <summary>
		/// Builds the visual tree for the control when a new template is applied.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			this.ScrollViewer = this.GetTemplateChild(ScrollViewerPartName) as ScrollViewer;
			
			this.TextViewLayer = this.GetTemplateChild(TextViewLayerPartName) as TextViewLayer;
		}

		#endregion
		/// <summary>
		/// Gets a reference to the ScrollViewer control that contains the text.
		/// </summary>
		/// <value>
		/// A reference to the <see cref="ScrollViewer"/> control that contains the <see cref="TextBoxBase"/> class.
		/// </value>
		internal ScrollViewer ScrollViewer {
			get { return this.scrollViewer; }
			private set { this.scrollViewer = value; }
		}
		/// <summary>
		/// Gets a reference to the element that contains the text.
		/// </summary>
		/// <value>
		/// A reference to the <see cref="UIElement"/> that contains the text of the <see cref="TextBoxBase"/> class.
		/// </value>
		protected TextViewLayer TextViewLayer { get; private set; }
	}
}
