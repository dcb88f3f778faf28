namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
	/// <summary>
	/// Represents an action that selects text from the caret to the previous word and converts the selection to block mode.
	/// </summary>
	public class SelectBlockToPreviousWordAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			if (!view.SyntaxEditor.IsSelectionModeAllowed(QuaneniaSoftware.Windows.Controls.SyntaxEditor.SelectionModes.Block))
				return;

			int newOffset = QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.Helper.AdjustBlockOffset(view, new QuaneniaSoftware.Text.TextSnapshotOffset(view.CurrentSnapshot, view.FindPreviousWordStart()), true);
			view.Selection.SelectRange(view.Selection.StartPosition, view.OffsetToPosition(newOffset), QuaneniaSoftware.Windows.Controls.SyntaxEditor.SelectionModes.Block);
		}
	}

	/// <summary>
	/// Represents an action that selects the line above the current caret position and converts the selection to block mode.
	/// </summary>
	public class SelectBlockUpAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Only allow this operation if block selection is allowed
			if (!view.SyntaxEditor.IsSelectionModeAllowed(SelectionModes.Block))
				return;

			// Select up
			view.Selection.SelectRange(new QuaneniaSoftware.Text.TextPositionRange(view.Selection.StartPosition, view.PositionFinder.GetPositionForLineDelta(view.Selection.EndPosition, -1, true, true)), QuaneniaSoftware.Windows.Controls.SyntaxEditor.SelectionModes.Block, false);
		}
	}

	/// <summary>
	/// Represents an action that selects the current word and converts the selection to continuous stream mode.
	/// </summary>
	public class SelectWordAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Only allow this operation if continuous stream selection is allowed
			if (!view.SyntaxEditor.IsSelectionModeAllowed(QuaneniaSoftware.Windows.Controls.SyntaxEditor.SelectionModes.ContinuousStream))
				return;

			// Perform the selection
			view.Selection.SelectRange(view.GetCurrentWordTextRange());
		}
	}

	/// <summary>
	/// Represents an action that selects all text and converts the selection to continuous stream mode.
	/// </summary>
	public class SelectAllAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Only allow this operation if continuous stream selection is allowed
			if (!view.SyntaxEditor.IsSelectionModeAllowed(QuaneniaSoftware.Windows.Controls.SyntaxEditor.SelectionModes.ContinuousStream))
				return;

			// Apply the select-all setting for scrolling to the caret on selection change
			view.ScrollToCaretOnSelectionChange = view.SyntaxEditor.ScrollToCaretOnSelectAll;
			try {
				// Perform the selection
				view.Selection.SelectRange(0, view.CurrentSnapshot.Length, QuaneniaSoftware.Windows.Controls.SyntaxEditor.SelectionModes.ContinuousStream);
			}
			finally {
				// Re-enable scrolling to the caret on selection change
				view.ScrollToCaretOnSelectionChange = true;
			}
		}
	}

	/// <summary>
	/// Represents an action that selects the slection to the position below the current position.
	/// </summary>
	public class SelectDownAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Only allow this operation if the selection can retain its current mode
			if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode))
				return;

			// Select down
			view.Selection.SelectRange(new QuaneniaSoftware.Text.TextPositionRange(view.Selection.StartPosition, view.PositionFinder.GetPositionForLineDelta(view.Selection.EndPosition, 1, true, (view.Selection.Mode == QuaneniaSoftware.Windows.Controls.SyntaxEditor.SelectionModes.Block))), view.Selection.Mode, false);
		}
	}

	/// <summary>
	/// Represents an action that moves the current selection to the previous character.
	/// </summary>
	public class SelectLeftAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Only allow this operation if the selection can retain its current mode
			if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode))
				return;

			// If we should not go to next line at line start, we need to pass false so that virtual space can be selected
			view.Selection.EndPosition = view.PositionFinder.GetPositionForCharacterDelta(view.Selection.EndPosition, -1, view.SyntaxEditor.CanMoveCaretToPreviousLineAtLineStart, false);
		}
	}

	/// <summary>
	/// Represents an action that moves the selection end down by the number of lines shown in the current view, retaining the selection mode.
	/// </summary>
	public class SelectPageDownAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Only allow this operation if the selection can retain its current mode
			if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode))
				return;

			// Move the selection end down by the number of fully visible lines
			view.Selection.SelectRange(new QuaneniaSoftware.Text.TextPositionRange(view.Selection.StartPosition, view.PositionFinder.GetPositionForLineDelta(view.Selection.EndPosition, view.VisibleViewLines.FullyVisibleCount, true, (view.Selection.Mode == QuaneniaSoftware.Windows.Controls.SyntaxEditor.SelectionModes.Block))), view.Selection.Mode, false);
		}
	}

	/// <summary>
	/// Represents an action that moves the selection end up by the number of lines shown in the current view, retaining the selection mode.
	/// </summary>
	public class SelectPageUpAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Only allow this operation if the selection can retain its current mode
			if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode))
				return;

			// Move the selection end up by the number of fully visible lines
			view.Selection.SelectRange(new QuaneniaSoftware.Text.TextPositionRange(view.Selection.StartPosition, view.PositionFinder.GetPositionForLineDelta(view.Selection.EndPosition, -view.VisibleViewLines.FullyVisibleCount, true, (view.Selection.Mode == QuaneniaSoftware.Windows.Controls.SyntaxEditor.SelectionModes.Block))), view.Selection.Mode, false);
		}
	}

	/// <summary>
	/// Represents an action that selects the selection to the next character.
	/// </summary>
	public class SelectRightAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Only allow this operation if the selection can retain its current mode
			if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode))
				return;

			// If we should not go to next line at line end, we need to pass false so that virtual space can be selected
			view.Selection.EndPosition = view.PositionFinder.GetPositionForCharacterDelta(view.Selection.EndPosition, 1, view.SyntaxEditor.CanMoveCaretToNextLineAtLineEnd, false);
		}
	}

	/// <summary>
	/// Represents an action that selects from the caret to the document end.
	/// </summary>
	public class SelectToDocumentEndAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Virtual space, block mode or a virtual last line require a position-based move that retains the selection mode
			if ((view.SyntaxEditor.IsVirtualSpaceAtLineEndEnabled) || (view.Selection.Mode == SelectionModes.Block) || (view.IsVirtualLine(view.CurrentSnapshot.Lines.Count - 1))) {
				// Don't do anything if the selection does not retain its current mode
				if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode)) return;

				view.Selection.EndPosition = view.OffsetToPosition(view.CurrentSnapshot.Length);
			}
			else if (view.SyntaxEditor.IsSelectionModeAllowed(SelectionModes.ContinuousStream)) {
				view.Selection.EndOffset = view.CurrentSnapshot.Length;
			}
		}
	}

	/// <summary>
	/// Represents an action that selects from the caret to the document start.
	/// </summary>
	public class SelectToDocumentStartAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Virtual space, block mode or a virtual first line require a position-based move that retains the selection mode
			if ((view.SyntaxEditor.IsVirtualSpaceAtLineEndEnabled) || (view.Selection.Mode == SelectionModes.Block) || (view.IsVirtualLine(0))) {
				// Don't do anything if the selection does not retain its current mode
				if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode)) return;

				// Move selection to the very start
				view.Selection.EndPosition = new QuaneniaSoftware.Text.TextPosition(0, 0);
			}
			else if (view.SyntaxEditor.IsSelectionModeAllowed(SelectionModes.ContinuousStream)) {
				view.Selection.EndOffset = 0;
			}
		}
	}

	/// <summary>
	/// Represents an action that selects from the current caret position to the end of the line.
	/// </summary>
	public class SelectToLineEndAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Only allow this operation if the selection can retain its current mode
			if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode))
				return;

			// If the line is virtual, move the caret to the same position to prevent conversion of virtual line to actual line
			IEditorViewLine viewLine = view.GetViewLine(view.Selection.EndPosition);
			if (viewLine.IsVirtualLine)
				view.Selection.EndPosition = viewLine.StartPosition;
			else
				view.Selection.EndPosition = view.PositionFinder.GetPositionForLineEnd(view.Selection.EndPosition);
		}
	}

	/// <summary>
	/// Represents an action that selects from the current caret position to the start of the line.
	/// </summary>
	public class SelectToLineStartAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Only allow this operation if the selection can retain its current mode
			if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode))
				return;

			// If the line is virtual, move the caret to the same position to prevent conversion of virtual line to actual line
			IEditorViewLine viewLine = view.GetViewLine(view.Selection.EndPosition);
			if (viewLine.IsVirtualLine)
				view.Selection.EndPosition = viewLine.StartPosition;
			else
			{
				// If the current offset is already the first non-whitespace offset of the line, move to the line start instead
				if (view.Selection.EndOffset == viewLine.FirstNonWhitespaceOffset)
					view.Selection.EndPosition = viewLine.StartPosition;
				else
					view.Selection.EndOffset = viewLine.FirstNonWhitespaceOffset;
			}
		}
	}

	/// <summary>
	/// Represents an action that selects from the current caret position to the start of the line after the indentation.
	/// </summary>
	public class SelectToLineStartAfterIndentationAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Only allow this operation if the selection can retain its current mode
			if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode))
				return;

			// If the line is virtual, move the caret to the same position to prevent conversion of virtual line to actual line
			IEditorViewLine viewLine = view.GetViewLine(view.Selection.EndPosition);
			if (viewLine.IsVirtualLine)
				view.Selection.EndPosition = viewLine.StartPosition;
			else
				view.Selection.EndOffset = viewLine.FirstNonWhitespaceOffset;
		}
	}

	/// <summary>
	/// Represents an action that selects from the caret to the closest matching bracket.
	/// </summary>
	public class SelectToMatchingBracketAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
		}
	}

	/// <summary>
	/// Represents an action that selects text from the caret to the next word.
	/// </summary>
	public class SelectToNextWordAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Only allow this operation if the selection can retain its current mode
			if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode))
				return;

			int newOffset = QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.Helper.AdjustBlockOffset(view, new QuaneniaSoftware.Text.TextSnapshotOffset(view.CurrentSnapshot, view.FindNextWordStart()), false);
			view.Selection.EndOffset = newOffset;
		}
	}

	/// <summary>
	/// Represents an action that selects text from the caret to the previous word.
	/// </summary>
	public class SelectToPreviousWordAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Only allow this operation if the selection can retain its current mode
			if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode))
				return;

			int newOffset = QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.Helper.AdjustBlockOffset(view, new QuaneniaSoftware.Text.TextSnapshotOffset(view.CurrentSnapshot, view.FindPreviousWordStart()), true);
			view.Selection.EndOffset = newOffset;
		}
	}

	/// <summary>
	/// Represents an action that selects from the caret to the visible bottom of the view.
	/// </summary>
	public class SelectToVisibleBottomAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Only allow this operation if the selection can retain its current mode
			if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode))
				return;

			// Is there a visible line?
			if (view.VisibleViewLines.FullyVisibleCount > 0) {
				// Use the preferred horizontal location
				double preferredHorizontalLocation = view.Selection.PreferredHorizontalLocation;

				// Move the caret to the position closest to the preferred caret location relative to the target line
				IEditorViewLine viewLine = view.VisibleViewLines[view.VisibleViewLines.FullyVisibleCount - 1];
				QuaneniaSoftware.Text.TextPosition newPosition = viewLine.LocationToPosition(preferredHorizontalLocation, LocationToPositionAlgorithm.BestFit);
				view.Selection.SelectRange(new QuaneniaSoftware.Text.TextPositionRange(view.Selection.StartPosition, newPosition), view.Selection.Mode, false);
			}
		}
	}

	/// <summary>
	/// Represents an action that selects from the caret to the visible top of the view.
	/// </summary>
	public class SelectToVisibleTopAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Only allow this operation if the selection can retain its current mode
			if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode))
				return;

			// Is there a visible line?
			if (view.VisibleViewLines.FullyVisibleCount > 0) {
				// Use the preferred horizontal location
				double preferredHorizontalLocation = view.Selection.PreferredHorizontalLocation;

				// Move the caret to the position closest to the preferred caret location relative to the target line
				IEditorViewLine viewLine = view.VisibleViewLines[0];
				QuaneniaSoftware.Text.TextPosition newPosition = viewLine.LocationToPosition(preferredHorizontalLocation, LocationToPositionAlgorithm.BestFit);
				view.Selection.SelectRange(new QuaneniaSoftware.Text.TextPositionRange(view.Selection.StartPosition, newPosition), view.Selection.Mode, false);
			}
		}
	}

	/// <summary>
	/// Represents an action that selects the caret the line above the current caret position.
	/// </summary>
	public class SelectUpAction : QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.EditActionBase
	{
		public override void Execute(QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorView view)
		{
			// Only allow this operation if the selection can retain its current mode
			if (!view.SyntaxEditor.IsSelectionModeAllowed(view.Selection.Mode))
				return;

			// Select up
			view.Selection.SelectRange(new QuaneniaSoftware.Text.TextPositionRange(view.Selection.StartPosition, view.PositionFinder.GetPositionForLineDelta(view.Selection.EndPosition, -1, true, (view.Selection.Mode == QuaneniaSoftware.Windows.Controls.SyntaxEditor.SelectionModes.Block))), view.Selection.Mode, false);
		}
	}
}
