// Stand-in for the vendor text model's undo history (QuaneniaSoftware.Text.Undo): the applied changes of a document,
// undone and redone by applying their reverse, and the save point that tells saved from unsaved changes.
using System;
using System.Collections.Generic;
using QuaneniaSoftware.Text.Implementation;

namespace QuaneniaSoftware.Text.Undo {

	/// <summary>Whether lines changed since the document was opened, and whether that change was saved.</summary>
	public enum SavePointChangeType {
		None,
		Saved,
		Unsaved,
	}
}

namespace QuaneniaSoftware.Text {

	using QuaneniaSoftware.Text.Undo;

	/// <summary>The undo history of a document.</summary>
	public interface ITextDocumentUndoHistory {
		bool CanUndo { get; }
		bool CanRedo { get; }
		bool IsAtSavePoint { get; }
		bool Undo();
		bool Redo();
		void Clear();
		void SetSavePoint();
		/// <summary>Starts a unit: the changes until <see cref="EndUndoUnit"/> are undone and redone as one.</summary>
		void BeginUndoUnit();
		void EndUndoUnit();
		/// <summary>Returns how the lines <paramref name="startLine"/> to <paramref name="endLine"/> changed.</summary>
		SavePointChangeType GetChangeTypeForLineRange(int startLine, int endLine);
	}
}

namespace QuaneniaSoftware.Text.Implementation {

	using QuaneniaSoftware.Text.Undo;

	/// <summary>The undo and redo stacks of a <see cref="TextDocument"/>; each entry holds the changes of one undo unit.</summary>
	internal sealed class TextDocumentUndoHistory : ITextDocumentUndoHistory {

		private readonly TextDocument document;
		private readonly List<List<TextChange>> applied = new List<List<TextChange>>();
		private readonly List<List<TextChange>> redoStack = new List<List<TextChange>>();
		private List<TextChange> openUnit;
		private int unitDepth;
		private int savePoint;

		internal TextDocumentUndoHistory(TextDocument document) {
			this.document = document;
		}

		public bool CanUndo {
			get { return applied.Count > 0; }
		}

		public bool CanRedo {
			get { return redoStack.Count > 0; }
		}

		public bool IsAtSavePoint {
			get { return savePoint == applied.Count; }
		}

		public void BeginUndoUnit() {
			if (unitDepth++ == 0)
				openUnit = null;
		}

		public void EndUndoUnit() {
			if (unitDepth > 0 && --unitDepth == 0)
				openUnit = null;
		}

		internal void Record(TextChange change) {
			redoStack.Clear();
			if (unitDepth > 0 && openUnit != null) {
				openUnit.Add(change);
				return;
			}
			List<TextChange> unit = new List<TextChange>();
			unit.Add(change);
			applied.Add(unit);
			if (unitDepth > 0)
				openUnit = unit;
			if (savePoint > applied.Count - 1)
				savePoint = -1;
		}

		/// <summary>Undoes the changes of the last unit, the last change first.</summary>
		public bool Undo() {
			if (!CanUndo)
				return false;
			openUnit = null;
			List<TextChange> unit = applied[applied.Count - 1];
			applied.RemoveAt(applied.Count - 1);
			for (int changeIndex = unit.Count - 1; changeIndex >= 0; changeIndex--) {
				TextChange change = unit[changeIndex];
				TextChange reverse = new TextChange(document, document.CurrentSnapshot, TextChangeTypes.Undo, null);
				reverse.IsUndo = true;
				IList<ITextChangeOperation> operations = change.Operations;
				for (int index = operations.Count - 1; index >= 0; index--)
					reverse.AddOperation(((TextChangeOperation)operations[index]).Reverse());
				reverse.SelectionPositionRange = change.SelectionPositionRange;
				document.ApplyChange(reverse);
			}
			redoStack.Add(unit);
			return true;
		}

		/// <summary>Applies the changes of the last undone unit again.</summary>
		public bool Redo() {
			if (!CanRedo)
				return false;
			openUnit = null;
			List<TextChange> unit = redoStack[redoStack.Count - 1];
			redoStack.RemoveAt(redoStack.Count - 1);
			foreach (TextChange change in unit) {
				TextChange again = new TextChange(document, document.CurrentSnapshot, TextChangeTypes.Redo, null);
				again.IsRedo = true;
				foreach (ITextChangeOperation operation in change.Operations)
					again.AddOperation((TextChangeOperation)operation);
				document.ApplyChange(again);
			}
			applied.Add(unit);
			return true;
		}

		public void Clear() {
			applied.Clear();
			redoStack.Clear();
			openUnit = null;
			savePoint = 0;
		}

		public void SetSavePoint() {
			savePoint = applied.Count;
		}

		/// <summary>
		/// Returns <see cref="SavePointChangeType.Unsaved"/> when a change after the save point touched the lines,
		/// <see cref="SavePointChangeType.Saved"/> when only changes before it did, otherwise <see cref="SavePointChangeType.None"/>.
		/// </summary>
		public SavePointChangeType GetChangeTypeForLineRange(int startLine, int endLine) {
			SavePointChangeType result = SavePointChangeType.None;
			ITextSnapshot current = document.CurrentSnapshot;
			for (int index = 0; index < applied.Count; index++) {
				foreach (TextChange change in applied[index]) {
					foreach (ITextChangeOperation operation in change.Operations) {
						int start = TextSnapshotTranslator.TranslateOffset(change.Snapshot, current, operation.StartOffset, false);
						int end = TextSnapshotTranslator.TranslateOffset(change.Snapshot, current, operation.DeletionEndOffset, true);
						int firstLine = current.OffsetToPosition(start).Line;
						int lastLine = current.OffsetToPosition(end).Line;
						if (firstLine <= endLine && lastLine >= startLine) {
							if (savePoint < 0 || index >= savePoint)
								return SavePointChangeType.Unsaved;
							result = SavePointChangeType.Saved;
						}
					}
				}
			}
			return result;
		}
	}
}
