namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using Text;
  using Implementation;

  #region DeleteBlankLinesAction

  /// <summary>
  /// Deletes blank lines adjacent to the line containing the caret, including the blank line containing the caret.
  /// </summary>
  public class DeleteBlankLinesAction : EditActionBase {

    private static bool DeleteBlankLines(ITextSnapshot snapshot, TextRange textRange, ITextChangeOptions options) {
      // Each blank line is queued as its own deletion, and they are queued in increasing offset
      // order. This delta mode is set to match that order.
      options.OffsetDelta = TextChangeOffsetDelta.SequentialOnly;
      ITextChange change = snapshot.CreateTextChange(TextChangeTypes.Delete, options);
      ITextBufferReader reader = snapshot.GetReader(textRange.StartOffset).BufferReader;
      while (reader.Offset < textRange.EndOffset) {
        // A line whose first character is not whitespace cannot be blank, so skip past its
        // terminator. The skip is bounded by the range end, so a final line without '\n' still
        // ends the loop.
        if (!char.IsWhiteSpace(reader.Peek())) {
          reader.ReadThrough('\n', textRange.EndOffset);
          continue;
        }

        // Remember where this candidate line starts. It begins with whitespace, but it may still
        // hold text further along, so it is checked character by character below.
        int lineStartOffset = reader.Offset;
        bool isBlank = true;
        // Reading consumes the '\n' as well, so the deleted span includes the line break. A last
        // line with no terminator is deleted up to the range end.
        while (reader.Offset < textRange.EndOffset) {
          char ch = reader.Read();
          if (ch == '\n')
            break;
          // Once a non-whitespace character is seen, keep reading only to reach the end of the
          // line.
          if ((isBlank) && (!char.IsWhiteSpace(ch)))
            isBlank = false;
        }

        // A null replacement removes the span, for example "  \t\n" becomes nothing.
        if (isBlank)
          change.ReplaceText(lineStartOffset, (reader.Offset - lineStartOffset), null);
      }
      // The whole batch is applied as one change. Execute ignores the returned result.
      return change.Apply();
    }

    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      // Normalized, so the start is never after the end, whichever way the user selected.
      TextPositionRange range = view.Selection.PositionRange.NormalizedTextPositionRange;
      // Only a bare caret is widened to a run of blank lines. A real selection is used as it is,
      // and only the blank lines inside it are removed.
      if (range.IsZeroLength) {
        IEditorViewLine line = view.GetViewLine(range.StartPosition);
        if (line == null)
          return;

        // A line is blank when its first non-whitespace index is at or past its length. That
        // covers empty lines and lines of only spaces or tabs.
        if (line.FirstNonWhitespaceCharacterIndex >= line.CharacterCount) {
          // The caret is on a blank line, so take that line and extend downward through every
          // following blank line. Blank lines above the caret line are not included.
          range = line.PositionRange;
          line = line.NextLine;
          while ((line != null) && (line.FirstNonWhitespaceCharacterIndex >= line.CharacterCount)) {
            range = new TextPositionRange(range.StartPosition, line.EndPosition);
            line = line.NextLine;
          }
        }
        else {
          // The caret line has text, so only the blank lines directly above it are candidates. If
          // the line above has text, or there is no line above, nothing is done.
          line = line.PreviousLine;
          if ((line == null) || (line.FirstNonWhitespaceCharacterIndex != line.CharacterCount))
            return;

          // Extend upward while lines stay blank. The end stays fixed at the end of the blank line
          // just above the caret.
          range = line.PositionRange;
          while ((line != null) && (line.FirstNonWhitespaceCharacterIndex >= line.CharacterCount)) {
            range = new TextPositionRange(line.StartPosition, range.EndPosition);
            line = line.PreviousLine;
          }
        }
      }

      // Widen to whole lines, up to and including the last line's terminator, so the line breaks
      // are removed along with the whitespace. Because every line is scanned again in
      // DeleteBlankLines, lines with text inside a selection are kept.
      TextRange textRange = new TextRange(view.GetViewLine(range.StartPosition).StartOffset, view.GetViewLine(range.EndPosition).EndOffsetIncludingLineTerminator);
      // An empty last line with no terminator gives a zero-length span, so there is nothing to
      // delete.
      if (textRange.IsZeroLength)
        return;

      ITextSnapshot snapshot = view.CurrentSnapshot;
      EditorViewTextChangeOptions options = new EditorViewTextChangeOptions(view);
      // Read-only regions block the deletion instead of being edited.
      options.CheckReadOnly = true;
      DeleteBlankLines(snapshot, textRange, options);
    }
  }
  #endregion

  #region MoveToNextLineStartAfterIndentationAction

  /// <summary>
  /// Moves to the next non-blank line's offset following any indentation. 
  /// </summary>
  public class MoveToNextLineStartAfterIndentationAction : EditActionBase {

    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      // Step one line down from the caret. On a real line the caret lands after the indentation; a
      // virtual line has no text, so its start position is used instead.
      IEditorViewLine line = view.GetViewLine(view.PositionFinder.GetPositionForLineDelta(view.Selection.EndPosition, 1, false, false));
      if (!line.IsVirtualLine) {
        view.Selection.StartOffset = line.FirstNonWhitespaceOffset;
        return;
      }
      view.Selection.StartPosition = line.StartPosition;
    }
  }
  #endregion

  #region MoveToPreviousLineStartAfterIndentationAction

  /// <summary>
  /// Moves to the previous non-blank line's offset following any indentation. 
  /// </summary>
  public class MoveToPreviousLineStartAfterIndentationAction : EditActionBase {

    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      // Same as moving down, but one line up from the caret.
      IEditorViewLine line = view.GetViewLine(view.PositionFinder.GetPositionForLineDelta(view.Selection.EndPosition, -1, false, false));
      if (!line.IsVirtualLine) {
        view.Selection.StartOffset = line.FirstNonWhitespaceOffset;
        return;
      }
      view.Selection.StartPosition = line.StartPosition;
    }
  }
  #endregion

  #region MoveToLineStartAfterIndentationAction

  /// <summary>
  /// Moves to the line start following any indentation. 
  /// </summary>
  public class MoveToLineStartAfterIndentationAction : EditActionBase {

    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      // Virtual lines have no indentation to skip, so the caret goes to their start.
      IEditorViewLine line = view.GetViewLine(view.Selection.EndPosition);
      if (!line.IsVirtualLine) {
        view.Selection.StartOffset = line.FirstNonWhitespaceOffset;
        return;
      }
      view.Selection.StartPosition = line.StartPosition;
    }
  }
  #endregion

  #region MoveToMatchingBracketAction

  /// <summary>
  /// Moves to the matching bracket offset for the current offset. 
  /// </summary>
  public class MoveToMatchingBracketAction : EditActionBase {

    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
    }
  }
  #endregion

  #region MoveToLineEndAction

  /// <summary>
  /// Moves to the caret to the line end. 
  /// </summary>
  public class MoveToLineEndAction : EditActionBase {

    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      IEditorViewLine line = view.GetViewLine(view.Selection.EndPosition);
      if (!line.IsVirtualLine) {
        // The line end comes from the position finder, not from the line's own end position.
        view.Selection.StartPosition = view.PositionFinder.GetPositionForLineEnd(view.Selection.EndPosition);
        return;
      }
      view.Selection.StartPosition = line.StartPosition;
    }
  }
  #endregion

  #region MoveToLineStartAction

  /// <summary>
  /// Moves the caret to the line start or the line start with indentation. 
  /// </summary>
  public class MoveToLineStartAction : EditActionBase {

    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      IEditorViewLine line = view.GetViewLine(view.Selection.EndPosition);
      // A virtual line has no indentation, so Home always goes to its start.
      if (line.IsVirtualLine) {
        view.Selection.StartPosition = line.StartPosition;
        return;
      }

      // Pressing Home repeatedly toggles the caret. If it is already after the indentation, it
      // goes to column 0; otherwise it goes after the indentation.
      if (view.Selection.EndOffset == line.FirstNonWhitespaceOffset)
        view.Selection.StartPosition = line.StartPosition;
      else
        view.Selection.StartOffset = line.FirstNonWhitespaceOffset;
    }
  }
  #endregion

  #region MoveToPreviousWordAction

  /// <summary>
  /// Moves to the previous word start. 
  /// </summary>
  public class MoveToPreviousWordAction : EditActionBase {

    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      TextPosition position = view.Selection.EndPosition;
      // On a virtual line, word moves step one column at a time. The caret stops at column 0
      // rather than going negative.
      if (view.IsVirtualLine(position.Line)) {
        if (position.Character > 0)
          view.Selection.StartPosition = new TextPosition(position.Line, position.Character - 1);
        return;
      }

      // The flag passed here is the opposite of the one in MoveToNextWordAction. Keep the two
      // paired if either one changes.
      int wordStartOffset = Helper.ToViewOffset(view, new TextSnapshotOffset(view.CurrentSnapshot, view.FindPreviousWordStart()), true);
      view.Selection.StartOffset = wordStartOffset;
    }
  }
  #endregion

  #region MoveToNextWordAction

  /// <summary>
  /// Moves to the next word start. 
  /// </summary>
  public class MoveToNextWordAction : EditActionBase {

    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      TextPosition position = view.Selection.EndPosition;
      if (view.IsVirtualLine(position.Line)) {
        // Moving right past the text on a virtual line is allowed only when virtual space at the
        // line end is enabled.
        if (!view.SyntaxEditor.IsVirtualSpaceAtLineEndEnabled)
          return;
        view.Selection.StartPosition = new TextPosition(position.Line, position.Character + 1);
        return;
      }

      int wordStartOffset = Helper.ToViewOffset(view, new TextSnapshotOffset(view.CurrentSnapshot, view.FindNextWordStart()), false);
      view.Selection.StartOffset = wordStartOffset;
    }
  }
  #endregion

  #region MoveToVisibleBottomAction

  /// <summary>
  /// Moves to the caret to the bottom of the visible view. 
  /// </summary>
  public class MoveToVisibleBottomAction : EditActionBase {

    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      // With no fully visible line there is no line to index, and the index below would be -1.
      if (view.VisibleViewLines.FullyVisibleCount <= 0) {
        return;
      }
      double horizontalLocation = view.Selection.PreferredHorizontalLocation;
      IEditorViewLine line = view.VisibleViewLines[view.VisibleViewLines.FullyVisibleCount - 1];
      // The preferred horizontal location keeps the caret in its column across vertical jumps,
      // even through shorter lines.
      TextPosition position = line.LocationToPosition(horizontalLocation, LocationToPositionAlgorithm.BestFit);
      // The current selection mode is passed so that a block selection stays a block selection.
      view.Selection.SelectRange(new TextPositionRange(position), view.Selection.Mode, false);
    }
  }
  #endregion

  #region MoveToVisibleTopAction

  /// <summary>
  /// Moves to the caret to the top of the visible view. 
  /// </summary>
  public class MoveToVisibleTopAction : EditActionBase {

    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      if (view.VisibleViewLines.FullyVisibleCount <= 0) {
        return;
      }
      double horizontalLocation = view.Selection.PreferredHorizontalLocation;
      IEditorViewLine line = view.VisibleViewLines[0];
      TextPosition position = line.LocationToPosition(horizontalLocation, LocationToPositionAlgorithm.BestFit);
      view.Selection.SelectRange(new TextPositionRange(position), view.Selection.Mode, false);
    }
  }
  #endregion

  #region MoveToDocumentStartAction

  /// <summary>
  /// Moves the caret to the beginning of the document.
  /// </summary>
  public class MoveToDocumentStartAction : EditActionBase {
    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) => view.Selection.StartOffset = 0;
  }
  #endregion

  #region MoveToDocumentEndAction
  /// <summary>
  /// Moves the caret to the end of the document.
  /// </summary>
  public class MoveToDocumentEndAction : EditActionBase {
    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) => view.Selection.StartOffset = view.CurrentSnapshot.Length;
  }
  #endregion

  #region MovePageUpAction
  /// <summary>
  /// Moves the caret up one full page.
  /// </summary>
  public class MovePageUpAction : EditActionBase {
    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      // Scroll the view first, then move the caret by the same number of lines, so the caret keeps
      // its place on screen. With 20 fully visible lines, both move up 20 lines.
      TextPosition position1 = view.PositionFinder.GetPositionForLineDelta(view.FirstVisiblePosition, -view.VisibleViewLines.FullyVisibleCount, true, false);
      view.FirstVisiblePosition = position1;
      TextPosition position2 = view.PositionFinder.GetPositionForLineDelta(view.Selection.EndPosition, -view.VisibleViewLines.FullyVisibleCount, true, false);
      view.Selection.SelectRange(new TextPositionRange(position2), view.Selection.Mode, false);
    }
  }
  #endregion

  #region MovePageDownAction
  /// <summary>Moves the caret down one full page.</summary>
  public class MovePageDownAction : EditActionBase {

    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      // Same as page up, but with a positive delta.
      TextPosition position1 = view.PositionFinder.GetPositionForLineDelta(view.FirstVisiblePosition, view.VisibleViewLines.FullyVisibleCount, true, false);
      view.FirstVisiblePosition = position1;
      TextPosition position2 = view.PositionFinder.GetPositionForLineDelta(view.Selection.EndPosition, view.VisibleViewLines.FullyVisibleCount, true, false);
      view.Selection.SelectRange(new TextPositionRange(position2), view.Selection.Mode, false);
    }
  }
  #endregion

  #region MoveUpAction

  /// <summary>Moves the caret up one line.</summary>
  public class MoveUpAction : EditActionBase {

    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      // The horizontal location is kept the same way as in the other vertical moves.
      view.Selection.SelectRange(new TextPositionRange(view.PositionFinder.GetPositionForLineDelta(view.Selection.EndPosition, -1, true, false)), view.Selection.Mode, false);
    }
  }
  #endregion

  #region MoveRightAction

  /// <summary>Moves the caret right one character.</summary>
  public class MoveRightAction : EditActionBase {

    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      // With a selection, Right only collapses the selection and does not also move the caret.
      if (!view.Selection.IsZeroLength) {
        view.Selection.CollapseRight();
        return;
      }
      // Whether the caret wraps to the next line at a line end depends on the editor setting.
      view.Selection.StartPosition = view.PositionFinder.GetPositionForCharacterDelta(view.Selection.EndPosition, 1, view.SyntaxEditor.CanMoveCaretToNextLineAtLineEnd, false);
    }
  }
  #endregion

  #region MoveLeftAction
  /// <summary>Moves the caret left one character.</summary>
  public class MoveLeftAction : EditActionBase {

    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      // With a selection, Left only collapses the selection and does not also move the caret.
      if (!view.Selection.IsZeroLength) {
        view.Selection.CollapseLeft();
        return;
      }
      // Whether the caret wraps to the previous line at a line start depends on the editor
      // setting.
      view.Selection.StartPosition = view.PositionFinder.GetPositionForCharacterDelta(view.Selection.EndPosition, -1, view.SyntaxEditor.CanMoveCaretToPreviousLineAtLineStart, false);
    }
  }
  #endregion

  #region MoveDownAction

  /// <summary>Moves the caret down one line.</summary>
  public class MoveDownAction : EditActionBase {

    /// <summary>
    /// Executes the command on a specified SyntaxEditor control.
    /// </summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      view.Selection.SelectRange(new TextPositionRange(view.PositionFinder.GetPositionForLineDelta(view.Selection.EndPosition, 1, true, false)), view.Selection.Mode, false);
    }
  }
  #endregion

  #region ScrollToDocumentStartAction
  /// <summary>Scroll to the document start.</summary>
  public class ScrollToDocumentStartAction : EditActionBase {
    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) => view.FirstVisiblePosition = new TextPosition(0, 0);
  }
  #endregion

  #region ScrollToDocumentEndAction

  /// <summary>Scroll to the document end.</summary>
  public class ScrollToDocumentEndAction : EditActionBase {

    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      if (view.VisibleViewLines.FullyVisibleCount <= 0)
        return;

      // Find the line that holds the document's last offset.
      IEditorViewLine line = view.GetViewLine(view.CurrentSnapshot.Length);
      // Put the last line on the bottom row. With 20 fully visible lines, the first visible line
      // is 19 lines above it.
      view.FirstVisiblePosition = view.PositionFinder.GetPositionForLineDelta(line.StartPosition, -(view.VisibleViewLines.FullyVisibleCount - 1), true, false);
    }
  }
  #endregion

  #region ScrollPageDownAction
  /// <summary>Scroll down one page.</summary>
  public class ScrollPageDownAction : EditActionBase {

    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      if (view.VisibleViewLines.FullyVisibleCount <= 0)
        return;

      // Scroll by one line less than a page, so the old bottom line becomes the new top line. With
      // 20 lines, the line at index 19 becomes the top.
      view.FirstVisiblePosition = view.GetViewLine(view.VisibleViewLines[0], view.VisibleViewLines.FullyVisibleCount - 1).StartPosition;
    }
  }
  #endregion

  #region ScrollPageUpAction
  /// <summary>Scroll up one page.</summary>
  public class ScrollPageUpAction : EditActionBase {

    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      if (view.VisibleViewLines.FullyVisibleCount <= 0)
        return;

      // One line less than a page, so the old top line becomes the new bottom line.
      view.FirstVisiblePosition = view.GetViewLine(view.VisibleViewLines[0], -(view.VisibleViewLines.FullyVisibleCount - 1)).StartPosition;
    }
  }
  #endregion

  #region ScrollLineToVisibleMiddleAction

  /// <summary>Scroll line to visible middle.</summary>
  public class ScrollLineToVisibleMiddleAction : EditActionBase {

    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      IEditorViewLine line = view.GetViewLine(view.Selection.EndPosition);
      // The delta is never positive. With 20 lines the top becomes 10 lines above the caret line,
      // which centres it.
      view.FirstVisiblePosition = view.GetViewLine(line, System.Math.Min(0, -(view.VisibleViewLines.FullyVisibleCount / 2))).StartPosition;
    }
  }
  #endregion

  #region ScrollLineToVisibleTopAction

  /// <summary>Scroll line to visible top.</summary>
  public class ScrollLineToVisibleTopAction : EditActionBase {

    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      IEditorViewLine line = view.GetViewLine(view.Selection.EndPosition);
      // The caret's line becomes the first visible line.
      view.FirstVisiblePosition = line.StartPosition;
    }
  }
  #endregion

  #region ScrollLineToVisibleBottomAction

  /// <summary>Scroll line to visible bottom.</summary>
  public class ScrollLineToVisibleBottomAction : EditActionBase {

    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      IEditorViewLine line = view.GetViewLine(view.Selection.EndPosition);
      // With 20 lines the top becomes 19 lines above, which leaves the caret line on the bottom
      // row.
      view.FirstVisiblePosition = view.GetViewLine(line, System.Math.Min(0, -(view.VisibleViewLines.FullyVisibleCount - 1))).StartPosition;
    }
  }
  #endregion

  #region ScrollLeftAction
  /// <summary>Scroll left.</summary>
  public class ScrollLeftAction : EditActionBase {

    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      // One character width, rounded to a whole unit, so the step is one column.
      view.FirstVisibleX -= (int) System.Math.Round(view.SyntaxEditor.CharacterWidth);
    }
  }
  #endregion

  #region ScrollRightAction
  /// <summary>Scroll right.</summary>
  public class ScrollRightAction : EditActionBase {

    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      view.FirstVisibleX += (int) System.Math.Round(view.SyntaxEditor.CharacterWidth);
    }
  }
  #endregion

  #region ScrollUpAction

  /// <summary>Scroll up one line.</summary>
  public class ScrollUpAction : EditActionBase {

    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      // Scroll first, then keep the caret on screen. A caret pushed below the last fully visible
      // line is pulled up onto that line.
      view.Scroller.ScrollVerticallyByLine(-1);
      if (view.VisibleViewLines.FullyVisibleCount <= 0)
        return;

      IEditorViewLine lastViewLine = view.VisibleViewLines[view.VisibleViewLines.FullyVisibleCount - 1];
      if (view.Selection.EndPosition > lastViewLine.EndPosition) {
        double selectionX = view.Selection.PreferredHorizontalLocation;
        TextPosition position = lastViewLine.LocationToPosition(selectionX, LocationToPositionAlgorithm.BestFit);
        view.Selection.SelectRange(new TextPositionRange(position), view.Selection.Mode, false);
      }
    }
  }
  #endregion

  #region ScrollDownAction

  /// <summary>Scroll down one line.</summary>
  public class ScrollDownAction : EditActionBase {

    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      view.Scroller.ScrollVerticallyByLine(1);
      // A caret left above the new first visible position is moved onto the top line. This check
      // uses Count, not FullyVisibleCount.
      if (view.Selection.EndPosition < view.FirstVisiblePosition) {
        if (view.VisibleViewLines.Count <= 0)
          return;

        IEditorViewLine line = view.VisibleViewLines[0];
        double selectionX = view.Selection.PreferredHorizontalLocation;
        TextPosition position = line.LocationToPosition(selectionX, LocationToPositionAlgorithm.BestFit);
        view.Selection.SelectRange(new TextPositionRange(position), view.Selection.Mode, false);
      }
    }
  }
  #endregion

  #region CollapseSelectionAction

  /// <summary>Collapses the selection.</summary>
  public class CollapseSelectionAction : EditActionBase {

    /// <summary>
    /// Occurs when the validity of the action requires re-evaluation.
    /// </summary>
    /// <param name="view">The <see cref="IEditorView"/>.</param>
    /// <returns>
    /// True if the command can execute; otherwise, false.
    /// </returns>
    public override bool CanExecute(IEditorView view) => !view.Selection.IsZeroLength;
    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      // By default a normalized selection collapses to the right. The SelectionCollapsesToAnchor
      // setting flips this to the other side.
      bool collapseRight = view.Selection.IsNormalized;
      if (view.SyntaxEditor.SelectionCollapsesToAnchor)
        collapseRight = !collapseRight;

      if (collapseRight)
        view.Selection.CollapseRight();
      else
        view.Selection.CollapseLeft();
    }
  }
  #endregion

  #region CodeBlockSelectionContractAction

  /// <summary>Contracts the selection to the previous context.</summary>
  public class CodeBlockSelectionContractAction : EditActionBase {

    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
    }
  }
  #endregion

  #region CodeBlockSelectionExtendAction

  /// <summary>Extends the selection to the next context.</summary>
  public class CodeBlockSelectionExtendAction : EditActionBase {

    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
    }
  }
  #endregion

  #region SelectBlockDownAction
  /// <summary>Extends the current selection one line down in block mode.</summary>
  public class SelectBlockDownAction : EditActionBase {

    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      // If block mode is not allowed, do nothing rather than extend in another mode.
      if (!view.SyntaxEditor.IsSelectionModeAllowed(SelectionModes.Block)) {
        return;
      }
      // The anchor stays at the start and only the end moves. The last argument differs from the
      // one used by the plain vertical moves.
      view.Selection.SelectRange(new TextPositionRange(view.Selection.StartPosition, view.PositionFinder.GetPositionForLineDelta(view.Selection.EndPosition, 1, true, true)), SelectionModes.Block, false);
    }
  }
  #endregion

  #region SelectBlockLeftAction
  /// <summary>Extends the current selection one character left in block mode.</summary>
  public class SelectBlockLeftAction : EditActionBase {
    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      if (!view.SyntaxEditor.IsSelectionModeAllowed(SelectionModes.Block)) {
        return;
      }
      // The anchor is kept and the end moves one column left. It does not wrap to the previous
      // line.
      view.Selection.SelectRange(new TextPositionRange(view.Selection.StartPosition, view.PositionFinder.GetPositionForCharacterDelta(view.Selection.EndPosition, -1, false, true)), SelectionModes.Block, true);
    }
  }
  #endregion

  #region SelectBlockRightAction
  /// <summary>Extends the current selection one character right in block mode.</summary>
  public class SelectBlockRightAction : EditActionBase {
    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      if (!view.SyntaxEditor.IsSelectionModeAllowed(SelectionModes.Block)) {
        return;
      }
      // The anchor is kept and the end moves one column right. It does not wrap to the next line.
      view.Selection.SelectRange(new TextPositionRange(view.Selection.StartPosition, view.PositionFinder.GetPositionForCharacterDelta(view.Selection.EndPosition, 1, false, true)), SelectionModes.Block, true);
    }
  }
  #endregion

  #region SelectBlockToNextWordAction
  /// <summary>Extends the current selection in block mode to the start of the next word.</summary>
  public class SelectBlockToNextWordAction : EditActionBase {
    /// <summary>Executes the command on a specified SyntaxEditor control.</summary>
    /// <param name="view">The editor view to execute the command on.</param>
    public override void Execute(IEditorView view) {
      if (!view.SyntaxEditor.IsSelectionModeAllowed(SelectionModes.Block)) {
        return;
      }
      // The word start is mapped to a view offset and then to a position. The flag matches the one
      // in MoveToNextWordAction.
      int wordStartOffset = Helper.ToViewOffset(view, new TextSnapshotOffset(view.CurrentSnapshot, view.FindNextWordStart()), false);
      view.Selection.SelectRange(view.Selection.StartPosition, view.OffsetToPosition(wordStartOffset), SelectionModes.Block);
    }
  }
  #endregion
}
