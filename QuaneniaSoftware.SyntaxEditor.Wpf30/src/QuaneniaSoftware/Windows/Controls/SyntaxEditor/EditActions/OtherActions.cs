using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Utility;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Outlining;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
	#region HideSelectionAction

	/// <summary>
	/// Represents an edit action that hides the selection.
	/// </summary>
	public class HideSelectionAction : EditActionBase
	{
		/// <summary>
		/// Determines whether the edit action can be performed on the specified view.
		/// </summary>
		/// <param name="view">An <see cref="IEditorView"/>.</param>
		/// <returns>
		/// <see langword="true"/> if the edit action can be performed; otherwise, <c>false</c>.
		/// </returns>
		public override bool CanExecute(IEditorView view)
		{
			var document = view.SyntaxEditor.Document;
			// Hiding the selection creates a manual outlining node, so this requires manual mode
			// and a non-empty selection.
			return ((document != null) && (document.OutliningManager != null) && (document.OutliningManager.ActiveMode == OutliningMode.Manual) && (!view.Selection.IsZeroLength));
		}

		/// <summary>
		/// Performs the edit action on the specified view.
		/// </summary>
		/// <param name="view">An <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			var outliningManager = view.SyntaxEditor.Document.OutliningManager;
			if (outliningManager == null) return;

			// This re-checks for a non-empty selection, since Execute can be called without a
			// prior CanExecute.
			if (!view.Selection.IsZeroLength)
				outliningManager.AddManualNode(view.Selection.SnapshotRange, null);
		}
	}
	#endregion

	#region StopOutliningAction

	/// <summary>
	/// Represents an edit action that stops outlining.
	/// </summary>
	public class StopOutliningAction : EditActionBase
	{
		/// <summary>
		/// Determines whether the edit action can be performed on the specified view.
		/// </summary>
		/// <param name="view">An <see cref="IEditorView"/>.</param>
		/// <returns>
		/// <see langword="true"/> if the edit action can be performed; otherwise, <c>false</c>.
		/// </returns>
		public override bool CanExecute(IEditorView view)
		{
			var document = view.SyntaxEditor.Document;
			// Available only while the manager is not already manual and the document's configured
			// mode is neither None nor Automatic.
			return ((document != null) && (document.OutliningManager != null) && (document.OutliningManager.ActiveMode != OutliningMode.Manual) && (document.OutliningMode != OutliningMode.None) && (document.OutliningMode != OutliningMode.Automatic));
		}

		/// <summary>
		/// Performs the edit action on the specified view.
		/// </summary>
		/// <param name="view">An <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			var outliningManager = view.SyntaxEditor.Document.OutliningManager;
			if (outliningManager == null) return;

			outliningManager.ActiveMode = OutliningMode.Manual;
		}
	}
	#endregion

	#region StartAutomaticOutliningAction

	/// <summary>
	/// Represents an edit action that starts automatic outlining.
	/// </summary>
	public class StartAutomaticOutliningAction : EditActionBase
	{
		/// <summary>
		/// Determines whether the edit action can be performed on the specified view.
		/// </summary>
		/// <param name="view">An <see cref="IEditorView"/>.</param>
		/// <returns>
		/// <see langword="true"/> if the edit action can be performed; otherwise, <c>false</c>.
		/// </returns>
		public override bool CanExecute(IEditorView view)
		{
			var document = view.SyntaxEditor.Document;
			var language = (document != null ? document.Language : null);
			// Automatic outlining needs the language to supply an IOutliner service. It is also
			// excluded when the document's configured mode is None or Manual.
			return ((document != null) && (document.OutliningManager != null) && (language != null) && (language.GetService<IOutliner>() != null) && (document.OutliningManager.ActiveMode != OutliningMode.Automatic) && (document.OutliningMode != OutliningMode.None) && (document.OutliningMode != OutliningMode.Manual));
		}

		/// <summary>
		/// Performs the edit action on the specified view.
		/// </summary>
		/// <param name="view">An <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			var outliningManager = view.SyntaxEditor.Document.OutliningManager;
			if (outliningManager == null) return;

			outliningManager.ActiveMode = OutliningMode.Automatic;
		}
	}
	#endregion

	#region RequestIntelliPromptAutoCompleteAction

	/// <summary>
	/// Represents an edit action that requests an auto-complete member list session at the current position.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Intelli")]
	public class RequestIntelliPromptAutoCompleteAction : EditActionBase
	{
		/// <summary>
		/// Determines whether the edit action can be performed on the specified view.
		/// </summary>
		/// <param name="view">An <see cref="IEditorView"/>.</param>
		/// <returns>
		/// <see langword="true"/> if the edit action can be performed; otherwise, <c>false</c>.
		/// </returns>
		public override bool CanExecute(IEditorView view)
		{
			var language = view.SyntaxEditor.Document.Language;
			if (language != null)
			{
				var completionProviders = view.SyntaxEditor.GetServices<ICompletionProvider>();
				return ((completionProviders != null) && (completionProviders.Count > 0));
			}

			return false;
		}

		/// <summary>
		/// Performs the edit action on the specified view.
		/// </summary>
		/// <param name="view">An <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			var language = view.SyntaxEditor.Document.Language;
			if (language == null)
				return;

			// Focus the view
			view.Activate();

			// Request an auto-complete member list session
			foreach (var completionProvider in OrderableHelper.Sort(view.SyntaxEditor.GetServices<ICompletionProvider>()))
				if (completionProvider.RequestSession(view, true))
					return;
		}
	}
	#endregion

	#region RequestIntelliPromptQuickInfoSessionAction

	/// <summary>
	/// Represents an edit action that requests a quick info session at the current position.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Intelli")]
	public class RequestIntelliPromptQuickInfoSessionAction : EditActionBase
	{
		/// <summary>
		/// Determines whether the edit action can be performed on the specified view.
		/// </summary>
		/// <param name="view">An <see cref="IEditorView"/>.</param>
		/// <returns>
		/// <see langword="true"/> if the edit action can be performed; otherwise, <c>false</c>.
		/// </returns>
		public override bool CanExecute(IEditorView view)
		{
			var language = view.SyntaxEditor.Document.Language;
			if (language != null)
			{
				var quickInfoProviders = view.SyntaxEditor.GetServices<IQuickInfoProvider>();
				return ((quickInfoProviders != null) && (quickInfoProviders.Count > 0));
			}

			return false;
		}

		/// <summary>
		/// Performs the edit action on the specified view.
		/// </summary>
		/// <param name="view">An <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			var language = view.SyntaxEditor.Document.Language;
			if (language == null)
				return;

			// Focus the view
			view.Activate();

			// Request a quick info session
			foreach (var quickInfoProvider in OrderableHelper.Sort(view.SyntaxEditor.GetServices<IQuickInfoProvider>()))
			{
				// The context is taken at the selection end offset. Providers that return no
				// context for it are skipped.
				var context = quickInfoProvider.GetContext(view, view.Selection.EndOffset);
				if ((context != null) && (quickInfoProvider.RequestSession(view, context, false)))
					return;
			}
		}
	}
	#endregion

	#region OutdentAction

	/// <summary>
	/// Represents an edit action that requests an outdent of the selection rows by one tab stop.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Outdent")]
	public class OutdentAction : EditActionBase
	{
		/// <summary>
		/// Performs the edit action on the specified view.
		/// </summary>
		/// <param name="view">An <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			// Check if using block selection over multiple lines
			if ((view.Selection.Mode == SelectionModes.Block) && (view.Selection.PositionRange.Lines > 1))
			{
				// Get the ranges
				Range[] charIndexRanges = view.Selection.GetCharacterIndexRanges(false, 1);
				if (charIndexRanges == null)
					return;

				// Get the first view line
				IEditorViewLine viewLine = view.GetViewLine(view.Selection.FirstPosition);

				// The text change and the selection restore run inside one BeginUpdate/EndUpdate
				// pair, so the view refreshes once. The finally block ensures EndUpdate is reached
				// even if the change throws.
				view.SyntaxEditor.BeginUpdate();
				try
				{
					// Capture the state
					IEditorViewSelectionState state2 = view.Selection.CaptureState();

					// Create a change
					EditorViewTextChangeOptions options = new EditorViewTextChangeOptions(view);
					options.CheckReadOnly = true;
					if (OutdentAction.PerformBlockOutdent(viewLine, charIndexRanges, options, view.SyntaxEditor.Document.TabSize))
					{
						// Restore the selection/caret state
						state2.Restore();
					}
				}
				finally
				{
					view.SyntaxEditor.EndUpdate();
				}
			}
			else
			{
				// Perform stream selection outdent

				// Get the view line range
				List<TextRange> ranges = new List<TextRange>();
				var startPosition = view.Selection.FirstPosition;
				var endPosition = view.Selection.LastPosition;
				// A stream selection that ends at column 0 of a later line does not visibly
				// include that line, so that line is left out of the outdent. Example: selecting
				// lines 2 through 4 with the caret at the start of line 5 outdents only lines 2 to
				// 4.
				if ((startPosition.Line < endPosition.Line) && (endPosition.Character == 0))
				{
					// Exclude the last line when the selection ends at its start
					endPosition = new TextPosition(endPosition.Line - 1, 0);
				}

				// The range covers whole view lines, so leading whitespace is removed even when
				// the selection starts in the middle of a line.
				var range = new TextRange(view.GetViewLine(startPosition).StartOffset, view.GetViewLine(endPosition).EndOffset);
				ranges.Add(range);

				// Check if there are any ranges
				if (ranges.Count == 0)
					return;

				view.SyntaxEditor.BeginUpdate();
				try
				{
					// Capture the state
					IEditorViewSelectionState state2 = view.Selection.CaptureState();

					// Create a change
					EditorViewTextChangeOptions options = new EditorViewTextChangeOptions(view);
					options.CheckReadOnly = true;
					if (OutdentAction.PerformOutdent(view.CurrentSnapshot, ranges.ToArray(), options, view.SyntaxEditor.Document.TabSize))
					{
						// Restore the selection/caret state
						state2.Restore();
					}
				}
				finally
				{
					view.SyntaxEditor.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Performs an outdent given the specified parameters.
		/// </summary>
		/// <param name="viewLine">The starting <see cref="IEditorViewLine"/>.</param>
		/// <param name="ranges">A <see cref="Range"/> array which represent the ranges to be outdented.</param>
		/// <param name="options">The <see cref="ITextChangeOptions"/> to use for the change.</param>
		/// <param name="tabColumns">The number of visible columns per tab stop.</param>
		/// <returns><see langword="true"/> if the change was applied; otherwise, <see langword="false"/>.</returns>
		private static bool PerformBlockOutdent(IEditorViewLine viewLine, Range[] ranges, ITextChangeOptions options, int tabColumns)
		{
			// Create the text change
			IEditorView view = viewLine.View;
			ITextSnapshot snapshot = view.CurrentSnapshot;
			// SequentialOnly is set because every deletion offset is computed against the original
			// snapshot, in ascending order, inside one change.
			options.OffsetDelta = TextChangeOffsetDelta.SequentialOnly;
			ITextChange textChange = snapshot.CreateTextChange(TextChangeTypes.Outdent, options);

			// Loop through each range
			ITextSnapshotReader reader = snapshot.GetReader(0);
			IEditorViewLine currentViewLine = viewLine;
			for (int index = 0; index < ranges.Length; index++)
			{
				// Get the target position
				int targetOffset = currentViewLine.CharacterIndexToOffset(ranges[index].Min);
				int startOffset = targetOffset;
				{
					// Move to the offset and outdent
					reader.Offset = targetOffset;

					// Seek reverse at the snapshot level for whitespace up to the previous tab stop
					while (!reader.IsAtSnapshotLineStart)
					{
						// Reads backward from the block column toward the line start. Only spaces
						// and tabs are taken, and it stops once the column lands on a tab stop, so
						// at most one tab stop of whitespace is removed per line. Example with
						// TabSize 4: five spaces before the column at character 5 removes one
						// space, leaving column 4.
						char c = reader.ReadCharacterReverse();
						if ((c != '\t') && (c != ' '))
							break;

						// Found whitespace, so include it
						startOffset = reader.Offset;

						// Check if the column is a tab stop
						if (view.GetCharacterColumn(reader.Offset) % tabColumns == 0)
							break;
					}
				}

				// Quit if there is no whitespace to delete
				if (startOffset >= targetOffset)
					return false;

				// Delete the text
				textChange.DeleteText(new TextRange(startOffset, targetOffset));

				// This assumes one view line per range in order, taken from
				// GetCharacterIndexRanges starting at the selection's first position.
				currentViewLine = currentViewLine.NextLine;
			}

			// Apply the change
			return textChange.Apply();
		}

		/// <summary>
		/// Performs an outdent given the specified parameters.
		/// </summary>
		/// <param name="snapshot">The <see cref="ITextSnapshot"/> on which to perform the outdent.</param>
		/// <param name="ranges">A <see cref="TextRange"/> array which represent the ranges to be outdented.</param>
		/// <param name="options">The <see cref="ITextChangeOptions"/> to use for the change.</param>
		/// <param name="tabColumns">The number of visible columns per tab stop.</param>
		/// <returns><see langword="true"/> if the change was applied; otherwise, <see langword="false"/>.</returns>
		private static bool PerformOutdent(ITextSnapshot snapshot, TextRange[] ranges, ITextChangeOptions options, int tabColumns)
		{
			// Create the text change
			options.OffsetDelta = TextChangeOffsetDelta.SequentialOnly;
			ITextChange textChange = snapshot.CreateTextChange(TextChangeTypes.Outdent, options);

			// Loop through each range
			ITextBufferReader reader = snapshot.GetReader(0).BufferReader;
			for (int index = 0; index < ranges.Length; index++)
			{
				TextRange range = ranges[index];
				reader.Offset = range.StartOffset;

				// Loop through each line in the range
				while (reader.Offset < range.EndOffset)
				{
					// Seek through the leading whitespace up to the next tab stop
					int startOffset = reader.Offset;
					// Counts down the columns left to remove on this line. Each space costs one
					// column, and a tab ends the scan at once. Example with TabSize 4: "  \tx"
					// removes the two spaces and the tab, while "      x" (six spaces) removes
					// only four.
					int remainingColumns = tabColumns;
					while (reader.Offset < range.EndOffset)
					{
						char c = reader.Peek();
						if (c == ' ')
						{
							// Found a space, so include it
							reader.Read();
							remainingColumns--;

							// The loop continues only while columns remain after a space. A tab, a
							// non-whitespace character, or running out of columns all fall through
							// to the break.
							if (remainingColumns > 0)
								continue;
						}
						else if (c == '\t')
						{
							// Found a tab, so include it
							reader.Read();
						}

						break;
					}

					// Delete the text
					if (startOffset < reader.Offset)
						textChange.DeleteText(new TextRange(startOffset, reader.Offset));

					// Move to the next line
					reader.ReadThrough('\n', range.EndOffset);
				}
			}

			// Apply the change
			return textChange.Apply();
		}
	}
	#endregion

	#region RemoveTabStopOrOutdentAction

	/// <summary>
	/// Represents an edit action that removes the previous tab stop or performs an outdent.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Outdent")]
	public class RemoveTabStopOrOutdentAction : OutdentAction
	{
		/// <summary>
		/// Performs the edit action on the specified view.
		/// </summary>
		/// <param name="view">An <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			// Check if the selection is multiline
			TextPositionRange selectionRange = view.Selection.PositionRange;
			// Selections spanning more than one line, including a zero-line range, fall back to
			// the block or stream outdent. A single-line selection removes whitespace only before
			// its first offset.
			if (selectionRange.Lines != 1)
			{
				// Perform the normal outdent
				base.Execute(view);
			}
			else
			{
				// Get the tab length
				int tabLength = view.SyntaxEditor.Document.TabSize;

				// Get the start and end offsets
				int endOffset = view.Selection.FirstOffset;
				int startOffset = endOffset;

				// Check if the selection is virtual
				bool isVirtual = view.IsVirtualCharacter(view.Selection.FirstPosition, false);
				// When the caret is in virtual space past the line end, there is no real text to
				// the left to delete, so nothing is done.
				if (!isVirtual)
				{
					// Find the preceding whitespace up to the previous tab stop
					ITextSnapshotReader reader = view.CurrentSnapshot.GetReader(startOffset);
					while (!reader.IsAtSnapshotLineStart)
					{
						char c = reader.ReadCharacterReverse();
						if ((c != '\t') && (c != ' '))
							break;

						// Found whitespace, so include it
						startOffset = reader.Offset;

						// Check if the column is a tab stop
						if (view.GetCharacterColumn(reader.Offset) % tabLength == 0)
							break;
					}

					// The change is applied only when at least one whitespace character was found.
					// A caret preceded by non-whitespace or sitting at the line start makes no
					// change.
					if (startOffset < endOffset)
					{
						// Delete the text
						ITextSnapshot snapshot = reader.Snapshot;
						ITextChange textChange = snapshot.CreateTextChange(TextChangeTypes.Outdent, new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
						textChange.DeleteText(new TextRange(startOffset, endOffset));
						textChange.Apply();
					}
				}
			}
		}
	}
	#endregion

	#region CutToClipboardAction

	/// <summary>
	/// Represents an edit action that cuts the selection to the clipboard.
	/// </summary>
	public class CutToClipboardAction : EditActionBase
	{
		/// <summary>
		/// When overridden in a derived class, gets a value indicating whether the cut should be performed as an append cut.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the cut should be performed as an append cut; otherwise, <see langword="false"/>.
		/// </value>
		protected virtual bool Append
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Determines whether the edit action can be performed on the specified view.
		/// </summary>
		/// <param name="view">An <see cref="IEditorView"/>.</param>
		/// <returns>
		/// <see langword="true"/> if the edit action can be performed; otherwise, <c>false</c>.
		/// </returns>
		public override bool CanExecute(IEditorView view)
		{
			// Cutting removes text, so it is disabled for read-only documents. Copying is not
			// covered by this check.
			return ((view.SyntaxEditor.Document).IsReadOnly == false);
		}

		/// <summary>
		/// Performs the edit action on the specified view.
		/// </summary>
		/// <param name="view">An <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			// The third argument asks CopySelection to remove the copied text. Append is supplied
			// by the overridable property, so subclasses can switch to append mode without
			// overriding Execute.
			CopyToClipboardAction.CopySelection(view, this.Append, true, false);
		}
	}
	#endregion

	#region CutAndAppendToClipboardAction

	/// <summary>
	/// Represents an edit action that appends the cut of the selection to the clipboard.
	/// </summary>
	public class CutAndAppendToClipboardAction : CutToClipboardAction
	{
		/// <summary>
		/// Gets a value indicating whether the cut should be performed as an append cut.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the cut should be performed as an append cut; otherwise, <see langword="false"/>.
		/// </value>
		protected override bool Append
		{
			get
			{
				return true;
			}
		}
	}
	#endregion
}
