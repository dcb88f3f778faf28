using QuaneniaSoftware.Windows.Controls.Editors.Primitives.RegularExpressions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
	/// <summary>
	/// Represents a masked line of text that renders like a <see cref="TextLine"/> but simplifies working with it and width calculations.
	/// </summary>
	internal class MaskedTextView : TextLineViewBase {
		#region Private Members

		private DfaInputStateProvider	_provider;
		private double					_fontSize;

		private Brush					_foreground;
		private Brush					_promptBrush;
		private Nullable<char>			_promptChar;
		private Geometry				_promptGeometry;

		private Typeface				_typeface;

		private TextLine				_textLine;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new instance of the <see cref="MaskedTextView"/> class.
		/// </summary>
		/// <param name="fontFamily">The font family.</param>
		/// <param name="fontSize">The font size.</param>
		/// <param name="fontStyle">The font style.</param>
		/// <param name="fontWeight">The font weight.</param>
		/// <param name="foreground">The foreground brush.</param>
		/// <param name="provider">The <see cref="DfaInputStateProvider"/> that will provide the edit and static segments of the masked text view.</param>
		public MaskedTextView(FontFamily fontFamily, double fontSize, FontStyle fontStyle, FontWeight fontWeight, Brush foreground, DfaInputStateProvider provider) {
			this.FontSize = fontSize;
			this.Foreground = foreground;
			this.Provider = provider;
			this.Typeface = new Typeface(fontFamily, fontStyle, fontWeight, FontStretches.Normal);
		}

		/// <summary>
		/// Creates a new instance of the <see cref="MaskedTextView"/> class.
		/// </summary>
		/// <param name="fontFamily">The font family.</param>
		/// <param name="fontSize">The font size.</param>
		/// <param name="fontStyle">The font style.</param>
		/// <param name="fontWeight">The font weight.</param>
		/// <param name="foreground">The foreground brush.</param>
		/// <param name="provider">The <see cref="DfaInputStateProvider"/> that will provide the edit and static segments of the masked text view.</param>
		/// <param name="promptChar">The character that represents empty prompt characters.</param>
		/// <param name="promptBrush">The prompt brush.</param>
		public MaskedTextView(FontFamily fontFamily, double fontSize, FontStyle fontStyle, FontWeight fontWeight, Brush foreground, DfaInputStateProvider provider, char promptChar, Brush promptBrush)
			: this(fontFamily, fontSize, fontStyle, fontWeight, foreground, provider) {
			this.PromptBrush = promptBrush;
			this.PromptChar = promptChar;
		}

		/// <summary>
		/// Creates a new instance of the <see cref="MaskedTextView"/> class.
		/// </summary>
		/// <param name="fontFamily">The font family.</param>
		/// <param name="fontSize">The font size.</param>
		/// <param name="fontStyle">The font style.</param>
		/// <param name="fontWeight">The font weight.</param>
		/// <param name="foreground">The foreground brush.</param>
		/// <param name="provider">The <see cref="DfaInputStateProvider"/> that will provide the edit and static segments of the masked text view.</param>
		/// <param name="promptGeometry">The prompt geometry.</param>
		/// <param name="promptBrush">The prompt brush.</param>
		public MaskedTextView(FontFamily fontFamily, double fontSize, FontStyle fontStyle, FontWeight fontWeight, Brush foreground, DfaInputStateProvider provider, Geometry promptGeometry, Brush promptBrush)
			: this(fontFamily, fontSize, fontStyle, fontWeight, foreground, provider) {

			// Store the prompt brush
			this.PromptBrush = promptBrush ;
			this.PromptGeometry = promptGeometry ;

			// If there is no prompt geometry, create one
			if (this.PromptGeometry == null) {
				FormattedText text = new FormattedText("@", CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, this.Typeface, this.FontSize, this.Foreground);
				double diameter = Math.Max( 0, Math.Floor(text.WidthIncludingTrailingWhitespace * 0.7) ) ;
				this.PromptGeometry = new EllipseGeometry(new Rect(0, 0, diameter, diameter));
			}
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the maximum logical caret index this instance.
		/// </summary>
		/// <returns>The maximum logical caret index this instance.</returns>
		public override int CaretMaximum {
			get {
				IList<DfaInputState> inputStates = ((this.Provider != null) ? this.Provider.InputStates : null);
				if (inputStates == null)
					return 0;
				int count = inputStates.Count;
				if ((this.PromptGeometry != null) || (this.PromptChar != null))
					return count;

				// Without a prompt, trailing states that hold no character are skipped
				while ((count > 0) && (!inputStates[count - 1].HasCharacter()))
					count--;
				return count;
			}
		}

		/// <summary>
		/// Gets the minimum logical caret index this instance.
		/// </summary>
		/// <returns>The minimum logical caret index this instance.</returns>
		public override int CaretMinimum {
			get { return 0; }
		}

		/// <summary>
		/// Gets the font size.
		/// </summary>
		/// <value>The font size.</value>
		public double FontSize {
			get { return _fontSize; }
			private set { _fontSize = value; }
		}

		/// <summary>
		/// Gets the foreground brush.
		/// </summary>
		/// <value>The foreground brush.</value>
		public Brush Foreground {
			get { return _foreground; }
			private set { _foreground = value; }
		}

		/// <summary>
		/// Gets the logical caret index that is closest to the given caret index when performing a backspace action.
		/// </summary>
		/// <param name="index">The valid index within the line.</param>
		/// <returns>
		///   <para>The new backspace caret position if moving backwards or the original caret position if it could not be moved.</para>
		/// </returns>
		public override int GetBackspaceCaretIndex(int index) {
			index = base.GetBackspaceCaretIndex(index);
			IList<DfaInputState> inputStates = ((this.Provider != null) ? this.Provider.InputStates : null);
			if (inputStates != null) {
				while ((index > CaretMinimum) && (!inputStates[index].IsEditable))
					index = base.GetBackspaceCaretIndex(index);
			}
			return index;
		}

		/// <summary>
		/// Gets the logical caret index that is closest to the given caret index when moving forwards in direction of end of line.
		/// </summary>
		/// <param name="index">The valid index within the line.</param>
		/// <param name="editableOnly">Whether to check for only editable caret positions.</param>
		/// <returns>
		///   <para>The new caret position if moving forwards or the original caret position if it could not be moved.</para>
		/// </returns>
		public override int GetNextCaretIndex(int index, bool editableOnly) {
			index = base.GetNextCaretIndex(index, editableOnly);
			if ((editableOnly) && (this.Provider != null)) {
				IList<DfaInputState> inputStates = this.Provider.InputStates;
				int firstEmptyEditPosition = this.Provider.FirstEmptyEditPosition;
				if (inputStates != null) {
					while ((index < this.CaretMaximum) && (index != firstEmptyEditPosition)) {
						if ((inputStates[index].IsEditable) && (inputStates[index].HasCharacter()))
							break;
						index++;
					}
				}
			}
			return index;
		}

		/// <summary>
		/// Gets the logical caret index that is closest to the given caret index when moving backwards to the start of line.
		/// </summary>
		/// <param name="index">The valid index within the line.</param>
		/// <param name="editableOnly">Whether to check for only editable caret positions.</param>
		/// <returns>
		///   <para>The new caret position if moving backwards or the original caret position if it could not be moved.</para>
		/// </returns>
		public override int GetPreviousCaretIndex(int index, bool editableOnly) {
			index = base.GetPreviousCaretIndex(index, editableOnly);
			if ((editableOnly) && (this.Provider != null)) {
				IList<DfaInputState> inputStates = this.Provider.InputStates;
				int firstEmptyEditPosition = this.Provider.FirstEmptyEditPosition;
				if (inputStates != null) {
					while ((index > this.CaretMinimum) && (index != firstEmptyEditPosition)) {
						if ((inputStates[index].IsEditable) && (inputStates[index].HasCharacter()))
							break;
						index = base.GetPreviousCaretIndex(index, editableOnly);
					}
				}
			}
			return index;
		}

		/// <summary>
		/// Gets a value indicating whether a character exists at the given index.
		/// </summary>
		/// <param name="index">The valid index within the line.</param>
		/// <returns>
		/// 	<c>true</c> if a character exists at the given index; otherwise, <c>false</c>.
		/// </returns>
		public override bool HasCharacter(int index) {
			if ((index < CaretMinimum) || (index > CaretMaximum)) return false;
			IList<DfaInputState> inputStates = ((this.Provider != null) ? this.Provider.InputStates : null);
			if ((inputStates == null) || (inputStates.Count == 0) || (index >= inputStates.Count)) return false;
			return inputStates[index].HasCharacter();
		}

		/// <summary>
		/// Gets a value indicating whether the given logical caret index is editable.
		/// </summary>
		/// <param name="index">The valid index within the line.</param>
		/// <returns>
		/// 	<c>true</c> if the given logical caret index is editable; otherwise, <c>false</c>.
		/// </returns>
		public override bool IsEditable(int index) {
			if ((index < CaretMinimum) || (index > CaretMaximum)) return false;
			IList<DfaInputState> inputStates = ((this.Provider != null) ? this.Provider.InputStates : null);
			int count = ((inputStates != null) ? inputStates.Count : 0);
			if ((count == 0) || (index > count)) return false;
			else if (index == count) {
				// At the end of the line, every state before the last one must hold a character
				// and the last state must accept further input
				int pos = 0;
				while (pos < index - 1) {
					if (!inputStates[pos].HasCharacter())
						return false;
					pos++;
				}
				return inputStates[index - 1].CanAppend();
			}
			// Normal case, if the state at index is editable, text can be inserted at the location (and return true)
			return inputStates[index].IsEditable;
		}

		/// <summary>
		/// Gets the prompt brush.
		/// </summary>
		/// <value>The prompt brush.</value>
		public Brush PromptBrush {
			get { return _promptBrush; }
			private set { _promptBrush = value; }
		}

		/// <summary>
		/// Gets the prompt char.
		/// </summary>
		/// <value>The prompt char.</value>
		public Nullable<char> PromptChar {
			get { return _promptChar; }
			private set { _promptChar = value; }
		}

		/// <summary>
		/// Gets the prompt geometry.
		/// </summary>
		/// <value>The prompt geometry.</value>
		public Geometry PromptGeometry {
			get { return _promptGeometry; }
			private set { _promptGeometry = value; }
		}

		/// <summary>
		/// Gets the <see cref="DfaInputStateProvider"/>.
		/// </summary>
		/// <value>The <see cref="DfaInputStateProvider"/>.</value>
		public DfaInputStateProvider Provider {
			get { return _provider; }
			private set { _provider = value; }
		}
		#endregion

		#region Protected Properties
		
		/// <summary>
		/// Gets the <see cref="TextLine"/>.
		/// </summary>
		/// <value>The <see cref="TextLine"/>.</value>
		protected override TextLine TextLine {
			get {
				if (_textLine == null) {
					GenericTextRunProperties runProperties, runPromptProperties;
					runProperties = new GenericTextRunProperties(this.Typeface, this.FontSize, this.Foreground, null, null, BaselineAlignment.Center);
					runPromptProperties = new GenericTextRunProperties(this.Typeface, this.FontSize, this.PromptBrush, null, null, BaselineAlignment.Center);
					IList<DfaInputState> inputStates = ((this.Provider != null) ? this.Provider.InputStates : null);

					MaskedTextSource source;
					if (this.PromptGeometry != null)
						source = new MaskedTextSource(inputStates, runProperties, this.PromptGeometry, runPromptProperties);
					else if (this.PromptChar != null)
						source = new MaskedTextSource(inputStates, runProperties, this.PromptChar.Value, runPromptProperties);
					else
						source = new MaskedTextSource(inputStates, runProperties);

					TextFormatter text = TextFormatter.Create();
					_textLine = text.FormatLine(source, 0, TextLineViewBase.Infinity, new GenericTextParagraphProperties(runProperties), null);
				}
				return _textLine;
			}
		}

		/// <summary>
		/// Gets the <see cref="Typeface"/>.
		/// </summary>
		/// <value>The <see cref="Typeface"/>.</value>
		public Typeface Typeface {
			get { return _typeface; }
			private set { _typeface = value; }
		}
		#endregion
	}
}
