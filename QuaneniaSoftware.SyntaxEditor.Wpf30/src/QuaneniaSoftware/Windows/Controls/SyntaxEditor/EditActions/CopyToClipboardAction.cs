using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Exporters;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions {

	/////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Copies the selected text to the clipboard.
	/// </summary>
	public class CopyToClipboardAction : EditActionBase {

		protected virtual Boolean Append { get { return false; } }

		/////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Copies or cuts the selection, or the current line, to the clipboard.
		/// </summary>
		/// <param name="view">The instance of <see cref="IEditorView" /> that is targeted for the edit action.</param>
		/// <param name="append">Whether the text is appended to the text already on the clipboard.</param>
		/// <param name="cut">Whether the copied text is removed from the document.</param>
		/// <param name="lineMode">Whether the whole current line is always used.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		internal static void CopySelection(IEditorView view, Boolean append, bool cut, bool lineMode) {

			// Get a clipboard data object
			IDataStore dataStore = null;
			String text = null;

			// Get any existing text
			if (append) {
				dataStore = ClipboardAccessor.GetDataObject();
				if (dataStore != null) {
					if (dataStore.GetDataPresent(DataFormats.UnicodeText))
						text = dataStore.GetData(DataFormats.UnicodeText) as String;
					else if (dataStore.GetDataPresent(DataFormats.Text))
						text = dataStore.GetData(DataFormats.Text) as String;
				}
			}
			if (text == null) text = String.Empty;

			// Get the data object that is placed on the clipboard
			dataStore = ClipboardAccessor.CreateDataObject();
			if (dataStore == null)
				return;

			// Get the clipboard exporters
			var exporters = new List<ITextExporter>();
			if (view.SyntaxEditor.CanCutCopyDragWithHtml)
				exporters.Add(TextExporters.HtmlClipboard);
			if (view.SyntaxEditor.CanCutCopyDragWithRtf)
				exporters.Add(TextExporters.Rtf);

			var snapshot = view.CurrentSnapshot;
			var ranges = new List<TextRange>();
			IEditorViewLine line = null;

			// Check if there is any current text
			if ((!lineMode) && (!view.Selection.IsZeroLength)) {
				TextRange selectionRange = view.Selection.TextRange;
				if (selectionRange.IsZeroLength)
					return;

				// Flag block selections
				if (view.Selection.Mode == SelectionModes.Block)
					dataStore.SetData(typeof(BlockSelectionData).FullName, new BlockSelectionData(false, true), false);

				// Gather the selected text into the buffer
				ranges.AddRange(view.Selection.GetTextRanges());
				String gatherText = view.SelectedText;
				dataStore.SetData(DataFormats.UnicodeText, text + gatherText, true);
				dataStore.SetData(DataFormats.Text, text + gatherText, true);
			}
			else {
				// Use full line mode
				TextPosition position = view.Selection.EndPosition;
				if (view.IsVirtualLine(position.Line))
					return;

				line = view.GetViewLine(position);
				if (line == null)
					return;

				String lineText = view.CurrentSnapshot.GetSubstring(line.TextRange, LineTerminator.CarriageReturnNewline);

				// Blank lines are only removed when they may not be copied
				if ((!lineMode) && (!view.SyntaxEditor.CanCutCopyBlankLineWhenNoSelection) && (lineText.Trim().Length == 0)) {
					if (cut)
						view.SyntaxEditor.Document.DeleteText(TextChangeTypes.Cut, new TextRange(line.StartOffset, line.EndOffsetIncludingLineTerminator), new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
					return;
				}

				dataStore.SetData(typeof(BlockSelectionData).FullName, new BlockSelectionData(true, false), false);
				dataStore.SetData(DataFormats.UnicodeText, text + lineText + view.SyntaxEditor.BlankLineCutCopyIndicator, true);
				dataStore.SetData(DataFormats.Text, text + lineText + view.SyntaxEditor.BlankLineCutCopyIndicator, true);
				ranges.Add(new TextRange(line.StartOffset, line.EndOffsetIncludingLineTerminator));
			}

			// Get the exported data
			if ((exporters.Count > 0) && (ranges.Count > 0)) {

				// Loop through each exporter
				foreach (ITextExporter exporter in exporters) {
					if ((exporter == null) || (String.IsNullOrEmpty(exporter.DataFormat)))
						continue;

					object data = exporter.Export(snapshot, ranges);

					// Assign the data
					if (data != null)
						dataStore.SetData(exporter.DataFormat, data, true);
				}
			}

			// Notify that data is being cut or copied
			var eventArgs = new CutCopyDragEventArgs(cut ? CutCopyDragAction.Cut : CutCopyDragAction.Copy, dataStore);
			eventArgs.RoutedEvent = SyntaxEditor.CutCopyDragEvent;
			eventArgs.Source = view.SyntaxEditor;
			view.SyntaxEditor.RaiseEvent(eventArgs);

			// Place the data on the clipboard
			ClipboardAccessor.SetDataObject(dataStore);

			if (cut) {
				if ((!lineMode) && (!view.Selection.IsZeroLength)) {
					view.DeleteSelectedText(TextChangeTypes.Cut, new EditorViewTextChangeOptions(view) { CheckReadOnly = true, VirtualCharacterFill = false });
				}
				else if (line.StartOffset < line.EndOffsetIncludingLineTerminator) {
					view.SyntaxEditor.Document.DeleteText(TextChangeTypes.Cut, new TextRange(line.StartOffset, line.EndOffsetIncludingLineTerminator), new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
				}
			}
			else if ((view.SyntaxEditor.SelectionCollapsesOnCopy) && (!view.Selection.IsZeroLength)) {
				new CollapseSelectionAction().Execute(view);
			}
		}

		/////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="view">The instance of <see cref="IEditorView" /> that is targeted for the edit action.</param>
		public override void Execute(IEditorView view) {
			CopySelection(view, this.Append, false, false);
		}

	}

}
