// Stand-in for the vendor text model's text changes (QuaneniaSoftware.Text): a change queues replace operations
// against one snapshot and applies them together as one undoable step.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Utility;

namespace QuaneniaSoftware.Text {

	/// <summary>The kind of a text change (typing, paste, delete ...), shown as the description of an undo step.</summary>
	public interface ITextChangeType : IKeyedObject {
		string Description { get; }
	}

	/// <summary>How the offsets of the operations queued in one text change are read.</summary>
	public enum TextChangeOffsetDelta {
		/// <summary>Each offset refers to the text as the earlier operations of the change left it.</summary>
		None,
		/// <summary>Offsets refer to the original snapshot; operations are queued in increasing order.</summary>
		SequentialOnly,
		/// <summary>Offsets refer to the original snapshot; each is moved by the earlier operations before it.</summary>
		Offset,
	}

	/// <summary>Options of a text change.</summary>
	public interface ITextChangeOptions {
		bool CheckReadOnly { get; set; }
		TextChangeOffsetDelta OffsetDelta { get; set; }
		bool RetainSelection { get; set; }
		object Source { get; set; }
		TextPositionRange SelectionPositionRange { get; set; }
	}

	/// <summary>One replacement of text: <see cref="DeletedText"/> at <see cref="StartOffset"/> becomes <see cref="InsertedText"/>.</summary>
	public interface ITextChangeOperation {
		int StartOffset { get; }
		string DeletedText { get; }
		string InsertedText { get; }
		int DeletionEndOffset { get; }
		int InsertionEndOffset { get; }
		bool HasDeletion { get; }
		bool HasInsertion { get; }
		bool IsProgrammaticTextReplacement { get; }
	}

	/// <summary>An operation over a range, with the change in length it makes.</summary>
	public interface ITextChangeRangedOperation : ITextChangeOperation {
		int LengthDelta { get; }
	}

	/// <summary>A set of operations applied to a document together.</summary>
	public interface ITextChange {
		ITextDocument Document { get; }
		ITextSnapshot Snapshot { get; }
		ITextChangeType Type { get; }
		IList<ITextChangeOperation> Operations { get; }
		/// <summary>Gets the index of the last operation that replaced all of the text, or -1.</summary>
		int LastTextReplacementOperationIndex { get; }
		object Source { get; }
		bool RetainSelection { get; }
		bool IsUndo { get; }
		bool IsRedo { get; }
		TextPositionRange SelectionPositionRange { get; }
		bool Apply();
		void DeleteText(int offset, int length);
		void DeleteText(TextRange textRange);
		void InsertText(int offset, string text);
		void ReplaceText(int offset, int length, string text);
		void ReplaceText(TextRange textRange, string text);
	}

	/// <summary>The options of a text change.</summary>
	public class TextChangeOptions : ITextChangeOptions {

		public TextChangeOptions() {
			SelectionPositionRange = TextPositionRange.Empty;
		}

		public bool CheckReadOnly { get; set; }
		public TextChangeOffsetDelta OffsetDelta { get; set; }
		public bool RetainSelection { get; set; }
		public object Source { get; set; }
		public TextPositionRange SelectionPositionRange { get; set; }
	}

	/// <summary>A text change type with a key and a description.</summary>
	public class TextChangeType : ITextChangeType {

		public TextChangeType(string key, string description) {
			if (key == null) throw new ArgumentNullException("key");
			Key = key;
			Description = description;
		}

		public string Key { get; private set; }
		public string Description { get; private set; }

		public override string ToString() {
			return Description;
		}
	}

	/// <summary>The text change types of the editor's own edits.</summary>
	public static class TextChangeTypes {
		public static readonly ITextChangeType AutoIndent = new TextChangeType("AutoIndent", "Auto-indent");
		public static readonly ITextChangeType Backspace = new TextChangeType("Backspace", "Backspace");
		public static readonly ITextChangeType ChangeCase = new TextChangeType("ChangeCase", "Change case");
		public static readonly ITextChangeType Custom = new TextChangeType("Custom", "Custom");
		public static readonly ITextChangeType Cut = new TextChangeType("Cut", "Cut");
		public static readonly ITextChangeType Delete = new TextChangeType("Delete", "Delete");
		public static readonly ITextChangeType DuplicateLine = new TextChangeType("DuplicateLine", "Duplicate line");
		public static readonly ITextChangeType Enter = new TextChangeType("Enter", "Enter");
		public static readonly ITextChangeType Indent = new TextChangeType("Indent", "Indent");
		public static readonly ITextChangeType OpenLine = new TextChangeType("OpenLine", "Open line");
		public static readonly ITextChangeType Outdent = new TextChangeType("Outdent", "Outdent");
		public static readonly ITextChangeType Paste = new TextChangeType("Paste", "Paste");
		public static readonly ITextChangeType Redo = new TextChangeType("Redo", "Redo");
		public static readonly ITextChangeType TextReplacement = new TextChangeType("TextReplacement", "Text replacement");
		public static readonly ITextChangeType ToggleCase = new TextChangeType("ToggleCase", "Toggle case");
		public static readonly ITextChangeType TransposeCharacters = new TextChangeType("TransposeCharacters", "Transpose characters");
		public static readonly ITextChangeType TransposeLines = new TextChangeType("TransposeLines", "Transpose lines");
		public static readonly ITextChangeType TransposeWords = new TextChangeType("TransposeWords", "Transpose words");
		public static readonly ITextChangeType TrimTrailingWhitespace = new TextChangeType("TrimTrailingWhitespace", "Trim trailing whitespace");
		public static readonly ITextChangeType Typing = new TextChangeType("Typing", "Typing");
		public static readonly ITextChangeType Undo = new TextChangeType("Undo", "Undo");
		public static readonly ITextChangeType Comment = new TextChangeType("Comment", "Comment");
		public static readonly ITextChangeType Uncomment = new TextChangeType("Uncomment", "Uncomment");
	}
}

namespace QuaneniaSoftware.Text.Implementation {

	/// <summary>One replacement of text.</summary>
	internal sealed class TextChangeOperation : ITextChangeRangedOperation {

		internal TextChangeOperation(int startOffset, string deletedText, string insertedText, bool isProgrammaticTextReplacement) {
			StartOffset = startOffset;
			DeletedText = deletedText ?? string.Empty;
			InsertedText = insertedText ?? string.Empty;
			IsProgrammaticTextReplacement = isProgrammaticTextReplacement;
		}

		public int StartOffset { get; private set; }
		public string DeletedText { get; private set; }
		public string InsertedText { get; private set; }
		public bool IsProgrammaticTextReplacement { get; private set; }

		public int DeletionEndOffset {
			get { return StartOffset + DeletedText.Length; }
		}

		public int InsertionEndOffset {
			get { return StartOffset + InsertedText.Length; }
		}

		public bool HasDeletion {
			get { return DeletedText.Length > 0; }
		}

		public bool HasInsertion {
			get { return InsertedText.Length > 0; }
		}

		public int LengthDelta {
			get { return InsertedText.Length - DeletedText.Length; }
		}

		internal TextChangeOperation Reverse() {
			return new TextChangeOperation(StartOffset, InsertedText, DeletedText, false);
		}
	}

	/// <summary>A set of operations against one snapshot, applied together.</summary>
	public class TextChange : ITextChange {

		private readonly TextDocument document;
		private readonly List<ITextChangeOperation> operations = new List<ITextChangeOperation>();
		private string workingText;
		private bool isApplied;

		internal TextChange(TextDocument document, ITextSnapshot snapshot, ITextChangeType type, ITextChangeOptions options) {
			this.document = document;
			Snapshot = snapshot;
			Type = type ?? TextChangeTypes.Custom;
			Options = options;
			workingText = snapshot.Text;
			SelectionPositionRange = options != null ? options.SelectionPositionRange : TextPositionRange.Empty;
		}

		public ITextDocument Document {
			get { return document; }
		}

		public ITextSnapshot Snapshot { get; private set; }

		public ITextChangeType Type { get; private set; }

		public ITextChangeOptions Options { get; private set; }

		public IList<ITextChangeOperation> Operations {
			get { return new ReadOnlyCollection<ITextChangeOperation>(operations); }
		}

		public int LastTextReplacementOperationIndex {
			get {
				for (int index = operations.Count - 1; index >= 0; index--) {
					if (operations[index].IsProgrammaticTextReplacement)
						return index;
				}
				return -1;
			}
		}

		public object Source {
			get { return Options != null ? Options.Source : null; }
		}

		public bool RetainSelection {
			get { return Options != null && Options.RetainSelection; }
		}

		public bool IsUndo { get; internal set; }

		public bool IsRedo { get; internal set; }

		public TextPositionRange SelectionPositionRange { get; internal set; }

		internal bool IsProgrammaticTextReplacement { get; set; }

		internal bool IsApplied {
			get { return isApplied; }
		}

		internal void MarkApplied() {
			isApplied = true;
		}

		public bool Apply() {
			if (operations.Count == 0)
				return false;
			return document.ApplyChange(this);
		}

		public void DeleteText(int offset, int length) {
			ReplaceText(offset, length, null);
		}

		public void DeleteText(TextRange textRange) {
			TextRange range = textRange.NormalizedTextRange;
			ReplaceText(range.StartOffset, range.Length, null);
		}

		public void InsertText(int offset, string text) {
			ReplaceText(offset, 0, text);
		}

		public void ReplaceText(TextRange textRange, string text) {
			TextRange range = textRange.NormalizedTextRange;
			ReplaceText(range.StartOffset, range.Length, text);
		}

		/// <summary>Queues the replacement of <paramref name="length"/> characters at <paramref name="offset"/>.</summary>
		public void ReplaceText(int offset, int length, string text) {
			if (isApplied) throw new InvalidOperationException("The text change has already been applied.");
			if (length < 0) {
				offset += length;
				length = -length;
			}
			offset = AdjustOffset(offset);
			offset = Math.Max(0, Math.Min(offset, workingText.Length));
			length = Math.Max(0, Math.Min(length, workingText.Length - offset));
			text = TextDocument.NormalizeLineTerminators(text);
			string deleted = workingText.Substring(offset, length);
			if (deleted.Length == 0 && text.Length == 0 && operations.Count > 0)
				return;
			operations.Add(new TextChangeOperation(offset, deleted, text, IsProgrammaticTextReplacement && offset == 0 && length == Snapshot.Length));
			workingText = workingText.Substring(0, offset) + text + workingText.Substring(offset + length);
		}

		private int AdjustOffset(int offset) {
			TextChangeOffsetDelta mode = Options != null ? Options.OffsetDelta : TextChangeOffsetDelta.None;
			if (mode == TextChangeOffsetDelta.None)
				return offset;
			int delta = 0;
			foreach (ITextChangeOperation operation in operations) {
				if (mode == TextChangeOffsetDelta.SequentialOnly || operation.StartOffset - delta <= offset)
					delta += operation.InsertedText.Length - operation.DeletedText.Length;
			}
			return offset + delta;
		}

		internal void AddOperation(TextChangeOperation operation) {
			operations.Add(operation);
		}

		public override string ToString() {
			return Type.Description;
		}
	}
}
