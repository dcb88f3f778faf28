using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

  /// <summary>
  /// Represents a base view of a text line.
  /// </summary>
  internal abstract class TextLineViewBase : ITextView {

    /// <summary>
    /// An arbitrary large number that represents positive infinity, yet doesn't cause the text to draw incorrectly under certain circumstances.
    /// </summary>
    protected const Double Infinity = 3578000;

    // Abstract members

      /// <summary>
      /// Gets the maximum index in the collection.
      /// </summary>
      /// <returns>An integer value that represents the maximum index in the collection.</returns>
      public abstract Int32 CaretMaximum { get; }
      /// <summary>
      /// Gets the minimum index in the collection.
      /// </summary>
      /// <returns>An integer value that represents the minimum index in the collection.</returns>
      public abstract Int32 CaretMinimum { get; }
      protected abstract TextLine TextLine { get; }

    // Virtual methods

      /// <summary>
      /// Returns the coerced caret index, taking into account caret and length constraints.
      /// </summary>
      /// <param name="index">The index to be coerced.</param>
      /// <returns>An <see cref="Int32"/> value representing the coerced caret index.</returns>
      public virtual Int32 CoerceCaretIndex(Int32 index) {
        if (index < this.CaretMinimum)
          return this.CaretMinimum;
        else if (index > this.CaretMaximum)
          return this.CaretMaximum;

        return index;
      }

    // Concrete methods

      /// <summary>
      /// Initiates drawing of the object.
      /// </summary>
      /// <param name="drawingContext">The drawing context.</param>
      /// <param name="origin">The point at which the origin should be drawn.</param>
      public void Draw(DrawingContext drawingContext, Point origin) {
        TextLine textLine = this.TextLine;
        if (textLine != null)
          textLine.Draw(drawingContext, origin, InvertAxes.None);
      }

      /// <summary>
      /// Returns the backspace caret index at a specific location in the text line.
      /// </summary>
      /// <param name="index">The text position's index.</param>
      /// <returns>An <see cref="Int32"/> value representing the backspace caret index.</returns>

      public virtual Int32 GetBackspaceCaretIndex(Int32 index) {
        TextLine textLine = this.TextLine;
        if (textLine != null) {
          CharacterHit character = new CharacterHit(index, 0);
          CharacterHit moveResult = textLine.GetBackspaceCaretCharacterHit(character);
          return (moveResult.FirstCharacterIndex + moveResult.TrailingLength);
        }

        return 0;
      }

      /// <summary>
      /// Returns a list of bounding <see cref="Rect">Rects</see> for the specified range.
      /// </summary>
      /// <param name="index">The index of the first character for which to compute the bounding rectangle.</param>
      /// <param name="length">The length of the text.</param>
      /// <returns>A list of bounding <see cref="Rect">Rects</see> for the specified range.</returns>
      public virtual IList<Rect> GetBounds(Int32 index, Int32 length) {
        TextLine textLine = this.TextLine;
        if (textLine != null) {
          List<Rect> resultRects = new List<Rect>();
          Rect lastRect = Rect.Empty;
          
          // Retrieve the collection of text bounds
          IList<TextBounds> textBoundsCollection = textLine.GetTextBounds(index, length);
          foreach (TextBounds textBounds in textBoundsCollection) {
            Rect rect = textBounds.Rectangle;
            if ((lastRect.Width > 0) && (Math.Abs(rect.Left - lastRect.Right) < 0.01))
              resultRects[resultRects.Count - 1] = lastRect = new Rect(lastRect.Left, lastRect.Top, rect.Right - lastRect.Left, lastRect.Height);
            else {
              resultRects.Add(rect);
              lastRect = rect;
            }
          }

          if (resultRects.Count > 0)
            return resultRects;
        }

        return null;
      }

      /// <summary>
      /// Returns the caret index at a specific offset and origin in the text line.
      /// </summary>
      /// <param name="origin">The origin at which the text layout should be positioned.</param>
      /// <param name="offset">The 0-based offset position in pixels where the caret should be placed.</param>
      /// <returns>An <see cref="Int32"/> value representing the caret index.</returns>
      public Int32 GetCaretIndexFromOffset(Point origin, Double offset) {
        TextLine textLine = this.TextLine;
        if (textLine != null) {
          Double fromOriginOffset = offset - origin.X;
          CharacterHit hit = textLine.GetCharacterHitFromDistance(fromOriginOffset);

          // When trailing length is 0 (i.e. when beginning a line), return the first character index.
          if (hit.TrailingLength == 0)
            return hit.FirstCharacterIndex;
          else {
            // Get the ideal distance of the start of the current character
            Double startIdealOffset = textLine.GetDistanceFromCharacterHit(
              new CharacterHit(hit.FirstCharacterIndex, 0)
            );

            // Get the ideal distance of the end of the current character
            Double endIdealOffset = textLine.GetDistanceFromCharacterHit(
              hit
            );

            // See which one is closer to the actual offset
            Double startOffset = Math.Abs(startIdealOffset - fromOriginOffset);
            Double endOffset = Math.Abs(endIdealOffset - fromOriginOffset);
            if ((startOffset * 1.8) < (endOffset * 0.2))
              return hit.FirstCharacterIndex;
            else
              return (hit.FirstCharacterIndex + hit.TrailingLength);
          }
        }

        return 0;
      }

      /// <summary>
      /// Returns the character index of the current line position.
      /// </summary>
      /// <param name="origin">The origin at which the text layout should be positioned.</param>
      /// <param name="offset">The 0-based offset position in pixels where the character is being tested.</param>
      /// <returns>An <see cref="Int32"/> value representing the character index.</returns>
      public Int32 GetCharacterIndexFromOffset(Point origin, Double offset) {
        TextLine textLine = this.TextLine;
        if (textLine != null)
          return textLine.GetCharacterHitFromDistance(offset - origin.X).FirstCharacterIndex;

        return 0;
      }

      /// <summary>
      ///  Returns the caret index to the right of the specified caret index.
      /// </summary>
      /// <param name="index">The caret index from which to start.</param>
      /// <returns>An <see cref="Int32"/> value representing the next caret index.</returns>
      public virtual Int32 GetNextCaretIndex(Int32 index, Boolean editableOnly) {
        TextLine textLine = this.TextLine;
        if (textLine != null) {
          CharacterHit character = new CharacterHit(index, 0);
          CharacterHit moveResult = textLine.GetNextCaretCharacterHit(character);
          return (moveResult.FirstCharacterIndex + moveResult.TrailingLength);
        }

        return 0;
      }

      /// <summary>
      /// Returns the horizontal offset of the start of the character index on the current line.
      /// </summary>
      /// <param name="origin">The origin at which the text layout should be positioned.</param>
      /// <param name="index">The 0-based index position of the character for which to retrieve the offset.</param>
      /// <returns>An <see cref="Double"/> value representing the horizontal offset.</returns>
      public Double GetOffsetFromCharacterIndex(Point origin, Int32 index) {
        TextLine textLine = this.TextLine;
        if (textLine != null) {
          if ((index > this.CaretMaximum) || (index < this.CaretMinimum))
            return origin.X;

          return (origin.X + textLine.GetDistanceFromCharacterHit(new CharacterHit(index, 0)));
        }

        return origin.X;
      }

      /// <summary>
      ///  Returns the caret index to the left of the specified caret index.
      /// </summary>
      /// <param name="index">The caret index from which to start.</param>
      /// <returns>An <see cref="Int32"/> value representing the next caret index.</returns>
      public virtual Int32 GetPreviousCaretIndex(Int32 index, Boolean editableOnly) {
        TextLine textLine = this.TextLine;
        if (textLine != null) {
          CharacterHit character = new CharacterHit(index, 0);
          CharacterHit moveResult = textLine.GetPreviousCaretCharacterHit(character);
          return (moveResult.FirstCharacterIndex + moveResult.TrailingLength);
        }

        return 0;
      }

      /// <summary>
      /// Returns a double value representing the height of a line of text.
      /// </summary>
      /// <returns>The height of a line of text.</returns>
      public Double Height {
        get {
          TextLine textLine = this.TextLine;
          if (textLine != null)
            return textLine.Height;
          else
            return 0.0;
        }
      }

      /// <summary>
      /// Returns a Boolean value indicating whether the text line has the specified character.
      /// </summary>
      /// <param name="index">The character index position.</param>
      /// <returns>
      /// True if the text line has the specified character at the specified character index position at the time of function call; otherwise, false.
      /// </returns>
      public virtual Boolean HasCharacter(Int32 index) {
        return true;
      }

      /// <summary>
      /// Returns a Boolean value indicating if the specified character index position is editable.
      /// </summary>
      /// <param name="index">The index of the character.</param>
      public virtual Boolean IsEditable(Int32 index) {
        return true;
      }

      /// <summary>
      /// Returns a double value representing the width of a line of text.
      /// </summary>
      /// <returns>The width of a line of text, including any whitespace that may be present at the end.</returns>
      public Double WidthIncludingTrailingWhitespace {
        get {
          TextLine textLine = this.TextLine;
          if (textLine != null)
            return textLine.WidthIncludingTrailingWhitespace;
          else
            return 0.0;
        }
      }

  }
}
