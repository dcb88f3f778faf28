using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.TextFormatting;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Text.Undo;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation {

	/// <summary>
	/// Base class that implements <see cref="ITextViewLine"/>.
	/// </summary>
	internal abstract class TextViewLine : ITextViewLine {

		private TextViewLineChange change;
		private TextViewLineLayout layout;
		private double translationY;
		private ITextView view;

		/// <summary>
		/// The TextPosition corresponding to the the end of the line
		/// </summary>
		private TextPosition endTextPosition = TextPosition.Empty;

		/// <summary>
		/// The index of the first non-whitespace character.
		/// </summary>
		private int firstNonWhitespaceCharacterIndex = Int32.MaxValue;

		/// <summary>
		/// The TextPosition corresponding to the the start of the line
		/// </summary>
		private TextPosition startTextPosition = TextPosition.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextViewLine"/> class.
		/// </summary>
		/// <param name="view">The <see cref="ITextView"/> that owns the line.</param>
		/// <param name="layout">The <see cref="TextViewLineLayout"/> for the line.</param>
		public TextViewLine(ITextView view, TextViewLineLayout layout) {
			this.view = view;
			this.layout = layout;
		}

		/// <summary>
		/// Internally caches the first non-whitespace character.
		/// </summary>
		private void CheckFirstNonWhitespaceCharacter() {
			if (firstNonWhitespaceCharacterIndex >= Int32.MaxValue) {
				ITextSnapshotReader reader = view.CurrentSnapshot.GetReader(this.StartOffset);
				int endOffset = this.EndOffset;
				int firstOffset = endOffset;
				while ((reader.Offset < endOffset) && !reader.IsAtSnapshotEnd) {
					char c = reader.ReadCharacter();
					if ((c != ' ') && (c != '\t')) {
						firstOffset = reader.Offset - 1;
						break;
					}
				}
				firstNonWhitespaceCharacterIndex = this.OffsetToCharacterIndex(firstOffset);
			}
		}

		/// <summary>
		/// Gets the <see cref="TextViewLineLayout"/> for the line.
		/// </summary>
		/// <value>The <see cref="TextViewLineLayout"/> for the line.</value>
		internal TextViewLineLayout Layout {
			get { return this.layout; }
		}

		/// <summary>
		/// Clears the internally cached data.
		/// </summary>
		private void Reset() {
			endTextPosition = TextPosition.Empty;
			firstNonWhitespaceCharacterIndex = Int32.MaxValue;
			startTextPosition = TextPosition.Empty;
		}

		#region ITextViewLine Members

		/// <summary>
		/// Gets the <see cref="ITextView"/> that owns the line.
		/// </summary>
		/// <value>The <see cref="ITextView"/> that owns the line.</value>
		internal ITextView ViewCore {
			get { return this.view; }
		}

		/// <summary>
		/// Gets the distance between the bottom of the line and its text baseline.
		/// </summary>
		/// <value>
		/// A <see cref="System.Double"/> that specifies the distance between the bottom of the line and its text baseline.
		/// </value>
		public double Baseline {
			get { return layout.Baseline; }
		}

		/// <summary>
		/// Gets the line bounds.
		/// </summary>
		/// <value>A <see cref="Rect"/> object that represents the line bounds.</value>
		public Rect Bounds {
			get { return layout.GetLineRectangle(); }
		}

		/// <summary>
		/// Gets the change to the line.
		/// </summary>
		/// <value>One of the <see cref="TextViewLineChange"/> values.</value>
		public TextViewLineChange Change {
			get { return change; }
			internal set {
				change = value;
				this.Reset();
			}
		}

		/// <summary>
		/// Gets the number of character that compose the line, excluding the line terminator.
		/// </summary>
		/// <value>An <see cref="System.Int32"/> that represents the number of characters that compose the line, excluding the line terminator.</value>
		public int CharacterCount {
			get { return this.Layout.TextSourceCharacterRange.Length - (this.HasHardLineBreak ? 1 : 0); }
		}

		/// <summary>
		/// Converts a relative character index to an offset.
		/// </summary>
		/// <param name="characterIndex">The relative character index, which is relative to the first character of the line.</param>
		/// <returns>The character offset.</returns>
		public int CharacterIndexToOffset(int characterIndex) {
			characterIndex = Math.Max(0, Math.Min(this.CharacterCount, characterIndex));
			return this.Layout.ToDocumentOffset(this.Layout.TextSourceCharacterRange.Min + characterIndex);
		}

		/// <summary>
		/// Converts a relative character index to a position.
		/// </summary>
		/// <param name="characterIndex">The relative character index, which is relative to the first character of the line.</param>
		/// <returns>A <see cref="TextPosition"/> that represents the relative character index.</returns>
		public TextPosition CharacterIndexToPosition(int characterIndex) {
			TextPosition lineEndTextPos = this.EndPosition;
			int extraCharsPastEndOffset = characterIndex - this.CharacterCount;
			if (extraCharsPastEndOffset <= 0) {
				int offset = CharacterIndexToOffset(characterIndex);
				return view.OffsetToPosition(offset);
			} else
				return new TextPosition(lineEndTextPos.Line, lineEndTextPos.Character + extraCharsPastEndOffset);
		}

		/// <summary>
		/// Gets the <see cref="TextPosition"/> at the end of the line.
		/// </summary>
		/// <value>A <see cref="TextPosition"/> that represents the line end.</value>
		public TextPosition EndPosition {
			get {
				if (endTextPosition.IsEmpty)
					endTextPosition = view.OffsetToPosition(this.EndOffset);
				return endTextPosition;
			}
		}

		/// <summary>
		/// Gets the snapshot end offset of the characters that compose the line, excluding the line terminator.
		/// </summary>
		/// <value>The end offset of the line.</value>
		public int EndOffset {
			get { 
				return this.Layout.EndOffset - (this.HasHardLineBreak ? 1 : 0); 
			}
		}

		/// <summary>
		/// Gets the snapshot end offset of the characters that compose the line, including the line terminator.
		/// </summary>
		/// <value>The end offset of the line.</value>
		public int EndOffsetIncludingLineTerminator {
			get { 
				return this.Layout.EndOffset - ((this.Layout.EndOffset - 1 == view.CurrentSnapshot.Length) ? 1 : 0); 
			}
		}

		/// <summary>
		/// Gets the index of the first non-whitespace character.
		/// </summary>
		/// <value>The index of the first non-whitespace character, relative to the first index of the line.</value>
		public int FirstNonWhitespaceCharacterIndex {
			get {
				this.CheckFirstNonWhitespaceCharacter();
				return firstNonWhitespaceCharacterIndex;
			}
		}

		/// <summary>
		/// Gets the line offset of the first non-whitespace character.
		/// </summary>
		/// <value>An <see cref="System.Int32"/> that specifies the line offset of the first non-whitespace character.</value>
		public int FirstNonWhitespaceOffset {
			get { return this.CharacterIndexToOffset(FirstNonWhitespaceCharacterIndex); }
		}

		/// <summary>
		/// Gets a <see cref="TextBounds"/> structure containing information about the specified character.
		/// </summary>
		/// <param name="offset">An <see cref="ITextSnapshot"/> character offset.</param>
		/// <returns>A <see cref="TextBounds"/> structure that contains information about the specified character.</returns>
		public TextBounds GetCharacterBounds(int offset) {
			TextBounds result = this.Layout.GetOffsetBounds(view, offset, 0);
			if (this.Visibility == TextViewLineVisibility.Hidden)
				result.IsYValid = false;

			return result;
		}

		/// <summary>
		/// Gets a <see cref="TextBounds"/> structure containing information about the specified position.
		/// </summary>
		/// <param name="position">The position.</param>
		/// <returns>A <see cref="TextBounds"/> structure that contains information about the specified position.</returns>
		public TextBounds GetCharacterBounds(TextPosition position) {
			TextPosition endTextPos = this.EndPosition;
			int extraCharsPastEndOffset;
			if (position > endTextPos)
				extraCharsPastEndOffset = position.Character - endTextPos.Character;
			else
				extraCharsPastEndOffset = 0;

			TextBounds result = this.Layout.GetOffsetBounds(view, view.PositionToOffset(position), extraCharsPastEndOffset);
			if (this.Visibility == TextViewLineVisibility.Hidden)
				result.IsYValid = false;

			return result;
		}

		/// <summary>
		/// Gets the character's column number within the line.
		/// </summary>
		/// <param name="offset">An <see cref="ITextSnapshot"/> character offset.</param>
		/// <returns>A zero-based <see cref="System.Int32"/> that represents the character's column number within the line.</returns>
		public int GetCharacterColumn(int offset) {
			return (int)Math.Round(this.GetCharacterBounds(offset).X / Math.Max(1d, view.SyntaxEditor.RenderingCache.DefaultTextRunProperties.CharacterSize.Width));
		}

		/// <summary>
		/// Gets the character's column number within the line.
		/// </summary>
		/// <param name="position">The position.</param>
		/// <returns>A zero-based <see cref="System.Int32"/> that represents the character's column number within the line.</returns>
		public int GetCharacterColumn(TextPosition position) {
			int result = this.GetCharacterColumn(view.PositionToOffset(position));
			if (position > this.EndPosition)
				result += position.Character - this.EndPosition.Character;
			return result;
		}

		/// <summary>
		/// Gets the bounds for the intra-text spacer with the specified tag key.
		/// </summary>
		/// <param name="tagKey">The tag key.</param>
		/// <returns>A <see cref="TextBounds"/> structure containing information about the specified character.</returns>
		public TextBounds GetIntraTextSpacerBounds(object tagKey) {
			if (tagKey == null)
				throw new ArgumentNullException("tagKey");

			return this.Layout.GetSpacerBounds(tagKey);
		}

		/// <see cref="ITextViewLine.GetIntraTextSpacerTag"/>
		public TagSnapshotRange<IIntraTextSpacerTag> GetIntraTextSpacerTag(int characterIndex) {
			return this.Layout.GetSpacerAtOffset(characterIndex);
		}

		/// <summary>
		/// Returns an <see cref="IEnumerable"/> that is used to iterate the collection of <see cref="IIntraTextSpacerTag"/> instances from the line.
		/// </summary>
		/// <typeparam name="TTag">The type of tags to iterate.</typeparam>
		/// <returns>An <see cref="IEnumerable"/> that is used to iterate the collection of <see cref="IIntraTextSpacerTag"/> instances from the line.</returns>
		public IEnumerable<TagSnapshotRange<TTag>> GetIntraTextSpacerTags<TTag>() where TTag: IIntraTextSpacerTag {
			foreach (TagSnapshotRange<TTag> tagRange in this.Layout.GetIntraTextSpacerTagSnapshotRanges<TTag>())
				yield return tagRange;
		}

		/// <summary>
		/// Gets the text bounds for the specified <see cref="ITextRange"/> within the <see cref="ITextViewLine"/>.
		/// </summary>
		/// <param name="textRange">The text range to obtain bounds for.</param>
		/// <returns>A list of <see cref="TextBounds"/> instances.</returns>
		public IList<TextBounds> GetTextBounds(TextRange textRange) {
			IList<TextBounds> result = this.Layout.GetTextBounds(view, textRange, 0, 0);
			if (this.Visibility == TextViewLineVisibility.Hidden) {
				int i = 0;
				while (i < result.Count) {
					TextBounds bounds = result[i];
					bounds.IsYValid = false;
					result[i] = bounds;
					i++;
				}
			}

			return result;
		}

		/// <summary>
		/// Gets the text bounds for the specified <see cref="TextPositionRange"/> within the <see cref="ITextViewLine"/>.
		/// </summary>
		/// <param name="positionRange">The position range to obtain bounds for.</param>
		/// <returns>A list of <see cref="TextBounds"/> instances.</returns>
		public IList<TextBounds> GetTextBounds(TextPositionRange positionRange) {
			int startCharacterIndex = this.PositionToCharacterIndex(positionRange.StartPosition);
			int endCharacterIndex = this.PositionToCharacterIndex(positionRange.EndPosition);
			int charCount = this.CharacterCount;

			IList<TextBounds> result =
				this.Layout.GetTextBounds(
					view,
					new TextRange(this.CharacterIndexToOffset(startCharacterIndex), this.CharacterIndexToOffset(endCharacterIndex)),
					Math.Max(0, startCharacterIndex - charCount),
					Math.Max(0, endCharacterIndex - charCount)
				);
				
			if (this.Visibility == TextViewLineVisibility.Hidden) {
				int i = 0;
				while (i < result.Count) {
					TextBounds bounds = result[i];
					bounds.IsYValid = false;
					result[i] = bounds;
					i++;
				}
			}

			return result;
		}

		/// <summary>
		/// Gets a value indicating whether the line has a hard line break.
		/// </summary>
		/// <value><c>true</c> if the line has a hard break; otherwise, <c>false</c>.</value>
		public bool HasHardLineBreak {
			get { return this.Layout.HasHardLineBreak; }
		}

		/// <summary>
		/// Gets the indent amount.
		/// </summary>
		/// <value>The indent amount.</value>
		public int IndentAmount {
			get {
				int firstNonWhitespaceOffset = this.CharacterIndexToOffset(this.FirstNonWhitespaceCharacterIndex);
				return this.GetCharacterColumn(firstNonWhitespaceOffset);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="ITextViewLine"/> is the first line in the <see cref="QuaneniaSoftware.Windows.Controls.SyntaxEditor.ITextView"/>.
		/// </summary>
		/// <value><c>true</c> if this <see cref="ITextViewLine"/> is the first line; otherwise, <c>false</c>.</value>
		public bool IsFirstLine {
			get { return this.StartOffset == 0; }
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="ITextViewLine"/> is the last line in the <see cref="QuaneniaSoftware.Windows.Controls.SyntaxEditor.ITextView"/>.
		/// </summary>
		/// <value><c>true</c> if this <see cref="ITextViewLine"/> is the last line; otherwise, <c>false</c>.</value>
		public bool IsLastLine {
			get { return this.EndOffset == view.CurrentSnapshot.Length; }
		}

		/// <summary>
		/// Converts a line offset to a relative character index.
		/// </summary>
		/// <param name="offset">An <see cref="ITextSnapshot"/> character offset.</param>
		/// <returns>The relative character index, which is relative to the first character of the line.</returns>
		public int OffsetToCharacterIndex(int offset) {
			offset = Math.Max(this.Layout.StartOffset, Math.Min(this.Layout.EndOffset, offset));
			return this.Layout.ToLocalOffset(offset) - this.Layout.TextSourceCharacterRange.Min;
		}

		/// <summary>
		/// Gets <see cref="TextPositionRange"/> for the line.
		/// </summary>
		/// <value>A <see cref="TextPositionRange"/> that represents the line position range.</value>
		public TextPositionRange PositionRange {
			get { return new TextPositionRange(this.StartPosition, this.EndPosition); }
		}

		/// <summary>
		/// Converts a <see cref="TextPosition"/> to a relative character index.
		/// </summary>
		/// <param name="position">A <see cref="TextPosition"/>.</param>
		/// <returns>The relative character index, which is relative to the first character of the line.</returns>
		public int PositionToCharacterIndex(TextPosition position) {
			int extraCharsPastEndOffset;
			TextPosition endTextPos = this.EndPosition;
			if (position > endTextPos)
				extraCharsPastEndOffset = position.Character - endTextPos.Character;
			else
				extraCharsPastEndOffset = 0;

			int offset = view.PositionToOffset(position);
			
			return this.OffsetToCharacterIndex(offset) + extraCharsPastEndOffset;
		}

		/// <summary>
		/// Gets the save point change type for the line.
		/// </summary>
		/// <value>The save point change type for the line.</value>
		public SavePointChangeType SavePointChangeType {
			get {
				if (view.SyntaxEditor.AreLineModificationMarksVisible)
					return ((ITextDocument)view.SyntaxEditor.Document).UndoHistory.GetChangeTypeForLineRange(this.StartPosition.Line, this.EndPosition.Line);
				else
					return default(SavePointChangeType);
			}
		}

		/// <summary>
		/// Gets the line size.
		/// </summary>
		/// <value>A <see cref="Size"/> object that represents the line size.</value>
		public Size Size {
			get { return layout.Size; }
		}

		/// <summary>
		/// Gets a <see cref="ITextSnapshotRange"/> that represents the offset range of the line.
		/// </summary>
		/// <value>A <see cref="ITextSnapshotRange"/> that represents the offset range of the line.</value>
		public TextSnapshotRange SnapshotRange {
			get { return new TextSnapshotRange(view.CurrentSnapshot, this.TextRange); }
		}

		/// <summary>
		/// Gets the <see cref="TextPosition"/> at the start of the line.
		/// </summary>
		/// <value>A <see cref="TextPosition"/> that represents the line start.</value>
		public TextPosition StartPosition {
			get {
				if (startTextPosition.IsEmpty)
					startTextPosition = view.OffsetToPosition(this.StartOffset);
				return startTextPosition;
			}
		}

		/// <summary>
		/// Gets the snapshot start offset of the line.
		/// </summary>
		/// <value>The line start offset.</value>
		public int StartOffset {
			get { return this.Layout.StartOffset; }
		}

		/// <summary>
		/// Gets or sets the text of the line, excluding the line terminator.
		/// </summary>
		/// <value>
		/// A <see cref="System.String"/> that specifies the text of the line, excluding the line terminator.
		/// </value>
		public string Text {
			get { return view.CurrentSnapshot.GetSubstring(this.TextRange, default(LineTerminator)); }
			set {
				((ITextDocument)view.SyntaxEditor.Document).ReplaceText(TextChangeTypes.TextReplacement, this.TextRange, value);
			}
		}

		/// <summary>
		/// Gets the <see cref="TextRange"/> of the line.
		/// </summary>
		/// <value>
		/// A <see cref="TextRange"/> that represents the start and end points of the line.
		/// </value>
		public TextRange TextRange {
			get { return new TextRange(this.StartOffset, this.EndOffset); }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString() {
			return string.Format(CultureInfo.CurrentCulture, "{0}", this.TextRange);
		}

		/// <summary>
		/// Gets or sets the Y translation applied to the text view line.
		/// </summary>
		/// <value>The Y translation applied to the text view line.</value>
		public double TranslationY {
			get { return translationY; }
			internal set { translationY = value; }
		}

		/// <summary>
		/// Gets a value corresponding to the <see cref="ITextViewLine"/> visibility.
		/// </summary>
		/// <value>one of the <see cref="TextViewLineVisibility"/> values.</value>
		public abstract TextViewLineVisibility Visibility {
			get;
		}

		/// <summary>
		/// Gets the word wrap index.
		/// </summary>
		/// <value>The word wrap index.</value>
		public int WordWrapIndex {
			get {
				return this.Layout.WordWrapIndex;
			}
		}
		
		#endregion
	}
}
