// Stand-in for the vendor text model's documents and snapshots (QuaneniaSoftware.Text, .Implementation): a document
// holds its text as a chain of immutable snapshots, one per change; line breaks are stored as newlines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Searching;
using QuaneniaSoftware.Text.Undo;
using QuaneniaSoftware.Text.Utility;

namespace QuaneniaSoftware.Text {

	/// <summary>A document of text.</summary>
	public interface ITextDocument {
		ITextSnapshot CurrentSnapshot { get; }
		bool IsReadOnly { get; set; }
		ITextDocumentUndoHistory UndoHistory { get; }
		event EventHandler<TextSnapshotChangingEventArgs> TextChanging;
		event EventHandler<TextSnapshotChangedEventArgs> TextChanged;
		ITextChange CreateTextChange(ITextChangeType type, ITextChangeOptions options);
		bool DeleteText(ITextChangeType type, int offset, int length);
		bool DeleteText(ITextChangeType type, int offset, int length, ITextChangeOptions options);
		bool DeleteText(ITextChangeType type, TextRange textRange, ITextChangeOptions options);
		bool InsertText(ITextChangeType type, int offset, string text);
		bool InsertText(ITextChangeType type, int offset, string text, ITextChangeOptions options);
		bool ReplaceText(ITextChangeType type, int offset, int length, string text);
		bool ReplaceText(ITextChangeType type, int offset, int length, string text, ITextChangeOptions options);
		bool ReplaceText(ITextChangeType type, TextRange textRange, string text);
		bool ReplaceText(ITextChangeType type, TextRange textRange, string text, ITextChangeOptions options);
		bool SetText(string text);
		bool SetText(ITextChangeType type, string text);
		bool IsTextRangeReadOnly(TextRange textRange);
		/// <summary>Gets the bag of objects that services attach to the document.</summary>
		PropertyDictionary Properties { get; }
	}

	/// <summary>A document that has a syntax language.</summary>
	public interface ICodeDocument : ITextDocument {
		ISyntaxLanguage Language { get; set; }
		event EventHandler<EventArgs> LanguageChanged;
	}

	/// <summary>An immutable version of a document's text.</summary>
	public interface ITextSnapshot {
		ITextDocument Document { get; }
		int Length { get; }
		ITextSnapshotLineCollection Lines { get; }
		string Text { get; }
		int Version { get; }
		char this[int offset] { get; }
		ITextChange CreateTextChange(ITextChangeType type, ITextChangeOptions options);
		ITextSnapshotReader GetReader(int offset);
		string GetSubstring(TextRange textRange);
		string GetSubstring(TextRange textRange, LineTerminator lineTerminator);
		string GetSubstring(int offset, int length);
		string GetSubstring(int offset, int length, LineTerminator lineTerminator);
		string GetText(LineTerminator lineTerminator);
		TextPosition OffsetToPosition(int offset);
		int PositionToOffset(TextPosition position);
		/// <summary>Gets the range of all of the text.</summary>
		TextRange TextRange { get; }
		TextSnapshotRange SnapshotRange { get; }
		TextPositionRange TextRangeToPositionRange(TextRange textRange);
		ISearchResultSet FindAll(ISearchOptions options);
		ISearchResultSet FindNext(ISearchOptions options, int startOffset, bool canWrap);
		ISearchResultSet FindNext(ISearchOptions options, int startOffset, bool canWrap, TextRange searchRange);
	}

	/// <summary>One line of a snapshot; its line break is not part of <see cref="Text"/>.</summary>
	public interface ITextSnapshotLine {
		ITextSnapshot Snapshot { get; }
		int Index { get; }
		int StartOffset { get; }
		int EndOffset { get; }
		int EndOffsetIncludingLineTerminator { get; }
		int Length { get; }
		bool HasLineTerminator { get; }
		string Text { get; }
		TextRange TextRange { get; }
		TextPosition StartPosition { get; }
		TextPosition EndPosition { get; }
		ITextSnapshotLine NextLine { get; }
		ITextSnapshotLine PreviousLine { get; }
		TextSnapshotRange SnapshotRange { get; }
	}

	/// <summary>The lines of a snapshot.</summary>
	public interface ITextSnapshotLineCollection : IEnumerable<ITextSnapshotLine> {
		int Count { get; }
		ITextSnapshotLine this[int index] { get; }
		/// <summary>Returns the index of the line that holds <paramref name="offset"/>.</summary>
		int IndexOf(int offset);
		/// <summary>Returns the range of the line's text, its line break left out.</summary>
		TextRange GetLineTextRange(int index);
	}

	/// <summary>Reads the characters of a snapshot forwards or backwards from an offset.</summary>
	public interface ITextSnapshotReader {
		ITextSnapshot Snapshot { get; }
		ITextBufferReader BufferReader { get; }
		int Offset { get; set; }
		bool IsAtSnapshotStart { get; }
		bool IsAtSnapshotEnd { get; }
		bool IsAtSnapshotLineStart { get; }
		bool IsAtSnapshotLineEnd { get; }
		/// <summary>Moves to the start of the word (run of letters and digits, of whitespace or of other characters) at the offset.</summary>
		void GoToCurrentWordStart();
		/// <summary>Moves to the end of the word at the offset.</summary>
		void GoToCurrentWordEnd();
		/// <summary>Moves past the word at the offset and the whitespace after it.</summary>
		void GoToNextWordStart();
		/// <summary>Moves back over whitespace to the start of the previous word.</summary>
		void GoToPreviousWordStart();
		char Character { get; }
		char ReadCharacter();
		char ReadCharacterReverse();
		char PeekCharacter();
		char PeekCharacterReverse();
	}

	/// <summary>Reads the characters of a text buffer forwards from an offset.</summary>
	public interface ITextBufferReader {
		int Offset { get; set; }
		int Length { get; }
		bool IsAtEnd { get; }
		char Peek();
		char Read();
		/// <summary>Reads up to and including <paramref name="ch"/>, but not past <paramref name="maxOffset"/>.</summary>
		void ReadThrough(char ch, int maxOffset);
		string GetSubstring(int offset, int length);
	}

	/// <summary>Event data before a document's text changes.</summary>
	public class TextSnapshotChangingEventArgs : EventArgs {

		public TextSnapshotChangingEventArgs(ITextSnapshot snapshot, ITextChange change) {
			Snapshot = snapshot;
			TextChange = change;
		}

		public ITextSnapshot Snapshot { get; private set; }
		public ITextChange TextChange { get; private set; }
		public bool Cancel { get; set; }
	}

	/// <summary>Event data after a document's text changed.</summary>
	public class TextSnapshotChangedEventArgs : EventArgs {

		public TextSnapshotChangedEventArgs(ITextSnapshot oldSnapshot, ITextSnapshot newSnapshot, ITextChange change) {
			OldSnapshot = oldSnapshot;
			NewSnapshot = newSnapshot;
			TextChange = change;
		}

		protected TextSnapshotChangedEventArgs(TextSnapshotChangedEventArgs e) : this(e.OldSnapshot, e.NewSnapshot, e.TextChange) {
		}

		public ITextSnapshot OldSnapshot { get; private set; }
		public ITextSnapshot NewSnapshot { get; private set; }
		public ITextChange TextChange { get; private set; }

		/// <summary>Gets the range of the new snapshot that the change touched.</summary>
		public TextSnapshotRange ChangedSnapshotRange {
			get {
				IList<ITextChangeOperation> operations = TextChange.Operations;
				if (operations.Count == 0)
					return new TextSnapshotRange(NewSnapshot, 0);
				int start = int.MaxValue;
				int end = 0;
				foreach (ITextChangeOperation operation in operations) {
					start = Math.Min(start, operation.StartOffset);
					end = Math.Max(end, operation.InsertionEndOffset);
				}
				int length = NewSnapshot.Length;
				return new TextSnapshotRange(NewSnapshot, Math.Min(start, length), Math.Min(Math.Max(start, end), length));
			}
		}
	}

	/// <summary>Event data that carries one snapshot range.</summary>
	public class TextSnapshotRangeEventArgs : EventArgs {

		public TextSnapshotRangeEventArgs(TextSnapshotRange snapshotRange) {
			SnapshotRange = snapshotRange;
		}

		public TextSnapshotRange SnapshotRange { get; private set; }
	}

	/// <summary>Translates offsets between the snapshots of one document through the changes made between them.</summary>
	internal static class TextSnapshotTranslator {

		internal static int TranslateOffset(ITextSnapshot fromSnapshot, ITextSnapshot toSnapshot, int offset, bool moveAfterInsertion) {
			TextSnapshot from = fromSnapshot as TextSnapshot;
			TextSnapshot to = toSnapshot as TextSnapshot;
			if (from == null || to == null || from.Owner != to.Owner || from.Version == to.Version)
				return Math.Max(0, Math.Min(offset, toSnapshot.Length));
			IList<TextChange> history = from.Owner.History;
			if (from.Version < to.Version) {
				for (int version = from.Version; version < to.Version; version++) {
					foreach (ITextChangeOperation operation in history[version].Operations)
						offset = TranslateForward(operation, offset, moveAfterInsertion);
				}
			}
			else {
				for (int version = from.Version - 1; version >= to.Version; version--) {
					IList<ITextChangeOperation> operations = history[version].Operations;
					for (int index = operations.Count - 1; index >= 0; index--)
						offset = TranslateBackward(operations[index], offset);
				}
			}
			return Math.Max(0, Math.Min(offset, toSnapshot.Length));
		}

		/// <summary>Returns whether a deletion between the snapshots took away an edge of <paramref name="range"/>.</summary>
		internal static bool IsEdgeDeleted(ITextSnapshot fromSnapshot, ITextSnapshot toSnapshot, TextRange range) {
			TextSnapshot from = fromSnapshot as TextSnapshot;
			TextSnapshot to = toSnapshot as TextSnapshot;
			if (from == null || to == null || from.Owner != to.Owner || from.Version >= to.Version)
				return false;
			int first = range.StartOffset;
			int last = range.EndOffset;
			IList<TextChange> history = from.Owner.History;
			for (int version = from.Version; version < to.Version; version++) {
				foreach (ITextChangeOperation operation in history[version].Operations) {
					if (operation.HasDeletion && (first >= operation.StartOffset && first < operation.DeletionEndOffset || last > operation.StartOffset && last <= operation.DeletionEndOffset))
						return true;
					first = TranslateForward(operation, first, false);
					last = TranslateForward(operation, last, false);
				}
			}
			return false;
		}

		private static int TranslateForward(ITextChangeOperation operation, int offset, bool moveAfterInsertion) {
			int start = operation.StartOffset;
			int deletionEnd = operation.DeletionEndOffset;
			if (offset < start || offset == start && !moveAfterInsertion)
				return offset;
			if (offset < deletionEnd)
				return moveAfterInsertion ? operation.InsertionEndOffset : start;
			return offset + operation.InsertedText.Length - operation.DeletedText.Length;
		}

		private static int TranslateBackward(ITextChangeOperation operation, int offset) {
			int start = operation.StartOffset;
			int insertionEnd = operation.InsertionEndOffset;
			if (offset <= start)
				return offset;
			if (offset < insertionEnd)
				return start;
			return offset - operation.InsertedText.Length + operation.DeletedText.Length;
		}
	}

	/// <summary>One immutable version of a <see cref="TextDocument"/>'s text.</summary>
	internal sealed class TextSnapshot : ITextSnapshot {

		private readonly string text;
		private readonly int[] lineStarts;
		private LineCollection lines;

		internal TextSnapshot(TextDocument owner, int version, string text) {
			Owner = owner;
			Version = version;
			this.text = text;
			List<int> starts = new List<int>();
			starts.Add(0);
			for (int index = 0; index < text.Length; index++) {
				if (text[index] == '\n')
					starts.Add(index + 1);
			}
			lineStarts = starts.ToArray();
		}

		internal TextDocument Owner { get; private set; }

		public ITextDocument Document {
			get { return Owner; }
		}

		public int Version { get; private set; }

		public int Length {
			get { return text.Length; }
		}

		public string Text {
			get { return text; }
		}

		public char this[int offset] {
			get { return text[offset]; }
		}

		public ITextSnapshotLineCollection Lines {
			get {
				if (lines == null)
					lines = new LineCollection(this);
				return lines;
			}
		}

		public ITextChange CreateTextChange(ITextChangeType type, ITextChangeOptions options) {
			return new TextChange(Owner, this, type, options);
		}

		public ITextSnapshotReader GetReader(int offset) {
			return new SnapshotReader(this, offset);
		}

		public string GetSubstring(TextRange textRange) {
			return GetSubstring(textRange, LineTerminator.Newline);
		}

		public string GetSubstring(TextRange textRange, LineTerminator lineTerminator) {
			TextRange range = textRange.NormalizedTextRange;
			return GetSubstring(range.StartOffset, range.Length, lineTerminator);
		}

		public string GetSubstring(int offset, int length) {
			return GetSubstring(offset, length, LineTerminator.Newline);
		}

		public string GetSubstring(int offset, int length, LineTerminator lineTerminator) {
			offset = Math.Max(0, Math.Min(offset, text.Length));
			length = Math.Max(0, Math.Min(length, text.Length - offset));
			return ApplyLineTerminator(text.Substring(offset, length), lineTerminator);
		}

		public string GetText(LineTerminator lineTerminator) {
			return ApplyLineTerminator(text, lineTerminator);
		}

		internal static string ApplyLineTerminator(string value, LineTerminator lineTerminator) {
			switch (lineTerminator) {
				case LineTerminator.CarriageReturnNewline:
					return value.Replace("\n", "\r\n");
				case LineTerminator.CarriageReturn:
					return value.Replace('\n', '\r');
				default:
					return value;
			}
		}

		public TextPosition OffsetToPosition(int offset) {
			offset = Math.Max(0, Math.Min(offset, text.Length));
			int line = LineIndexOf(offset);
			return new TextPosition(line, offset - lineStarts[line]);
		}

		public int PositionToOffset(TextPosition position) {
			if (position.Line < 0)
				return 0;
			if (position.Line >= lineStarts.Length)
				return text.Length;
			ITextSnapshotLine line = Lines[position.Line];
			return line.StartOffset + Math.Max(0, Math.Min(position.Character, line.Length));
		}

		public TextRange TextRange {
			get { return new TextRange(0, text.Length); }
		}

		public TextSnapshotRange SnapshotRange {
			get { return new TextSnapshotRange(this, TextRange); }
		}

		public TextPositionRange TextRangeToPositionRange(TextRange textRange) {
			return new TextPositionRange(OffsetToPosition(textRange.StartOffset), OffsetToPosition(textRange.EndOffset));
		}

		public ISearchResultSet FindAll(ISearchOptions options) {
			return TextSearcher.FindAll(this, options, TextRange.Deleted);
		}

		public ISearchResultSet FindNext(ISearchOptions options, int startOffset, bool canWrap) {
			return TextSearcher.FindNext(this, options, startOffset, canWrap, TextRange.Deleted);
		}

		public ISearchResultSet FindNext(ISearchOptions options, int startOffset, bool canWrap, TextRange searchRange) {
			return TextSearcher.FindNext(this, options, startOffset, canWrap, searchRange);
		}

		internal int LineIndexOf(int offset) {
			int index = Array.BinarySearch(lineStarts, Math.Max(0, Math.Min(offset, text.Length)));
			return index >= 0 ? index : ~index - 1;
		}

		public override string ToString() {
			return text;
		}

		private sealed class LineCollection : ITextSnapshotLineCollection {

			private readonly TextSnapshot snapshot;

			internal LineCollection(TextSnapshot snapshot) {
				this.snapshot = snapshot;
			}

			public int Count {
				get { return snapshot.lineStarts.Length; }
			}

			public ITextSnapshotLine this[int index] {
				get {
					if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index");
					return new SnapshotLine(snapshot, index);
				}
			}

			public int IndexOf(int offset) {
				return snapshot.LineIndexOf(offset);
			}

			public TextRange GetLineTextRange(int index) {
				return this[index].TextRange;
			}

			public IEnumerator<ITextSnapshotLine> GetEnumerator() {
				for (int index = 0; index < Count; index++)
					yield return this[index];
			}

			IEnumerator IEnumerable.GetEnumerator() {
				return GetEnumerator();
			}
		}

		private sealed class SnapshotLine : ITextSnapshotLine {

			private readonly TextSnapshot snapshot;

			internal SnapshotLine(TextSnapshot snapshot, int index) {
				this.snapshot = snapshot;
				Index = index;
			}

			public ITextSnapshot Snapshot {
				get { return snapshot; }
			}

			public int Index { get; private set; }

			public int StartOffset {
				get { return snapshot.lineStarts[Index]; }
			}

			public bool HasLineTerminator {
				get { return Index + 1 < snapshot.lineStarts.Length; }
			}

			public int EndOffsetIncludingLineTerminator {
				get { return HasLineTerminator ? snapshot.lineStarts[Index + 1] : snapshot.text.Length; }
			}

			public int EndOffset {
				get { return HasLineTerminator ? EndOffsetIncludingLineTerminator - 1 : EndOffsetIncludingLineTerminator; }
			}

			public int Length {
				get { return EndOffset - StartOffset; }
			}

			public string Text {
				get { return snapshot.text.Substring(StartOffset, Length); }
			}

			public TextRange TextRange {
				get { return new TextRange(StartOffset, EndOffset); }
			}

			public TextSnapshotRange SnapshotRange {
				get { return new TextSnapshotRange(snapshot, TextRange); }
			}

			public TextPosition StartPosition {
				get { return new TextPosition(Index, 0); }
			}

			public TextPosition EndPosition {
				get { return new TextPosition(Index, Length); }
			}

			public ITextSnapshotLine NextLine {
				get { return HasLineTerminator ? new SnapshotLine(snapshot, Index + 1) : null; }
			}

			public ITextSnapshotLine PreviousLine {
				get { return Index > 0 ? new SnapshotLine(snapshot, Index - 1) : null; }
			}
		}

		private sealed class SnapshotReader : ITextSnapshotReader, ITextBufferReader {

			private readonly TextSnapshot snapshot;
			private int offset;

			internal SnapshotReader(TextSnapshot snapshot, int offset) {
				this.snapshot = snapshot;
				Offset = offset;
			}

			public ITextSnapshot Snapshot {
				get { return snapshot; }
			}

			public ITextBufferReader BufferReader {
				get { return this; }
			}

			public int Offset {
				get { return offset; }
				set { offset = Math.Max(0, Math.Min(value, snapshot.text.Length)); }
			}

			public int Length {
				get { return snapshot.text.Length; }
			}

			public bool IsAtEnd {
				get { return offset >= snapshot.text.Length; }
			}

			public bool IsAtSnapshotStart {
				get { return offset == 0; }
			}

			public bool IsAtSnapshotEnd {
				get { return IsAtEnd; }
			}

			public char Character {
				get { return IsAtEnd ? '\0' : snapshot.text[offset]; }
			}

			public char Peek() {
				return Character;
			}

			public char Read() {
				if (IsAtEnd)
					return '\0';
				return snapshot.text[offset++];
			}

			public void ReadThrough(char ch, int maxOffset) {
				maxOffset = Math.Min(maxOffset, snapshot.text.Length);
				while (offset < maxOffset) {
					if (snapshot.text[offset++] == ch)
						return;
				}
			}

			public string GetSubstring(int startOffset, int length) {
				return snapshot.GetSubstring(startOffset, length, LineTerminator.None);
			}

			public bool IsAtSnapshotLineStart {
				get { return offset == 0 || snapshot.text[offset - 1] == '\n'; }
			}

			public bool IsAtSnapshotLineEnd {
				get { return offset >= snapshot.text.Length || snapshot.text[offset] == '\n'; }
			}

			private static int GetCharacterClass(char ch) {
				if (char.IsLetterOrDigit(ch) || ch == '_')
					return 1;
				if (ch == '\n')
					return 3;
				return char.IsWhiteSpace(ch) ? 0 : 2;
			}

			public void GoToCurrentWordStart() {
				string text = snapshot.text;
				if (offset >= text.Length || text[offset] == '\n')
					return;
				int kind = GetCharacterClass(text[offset]);
				while (offset > 0 && GetCharacterClass(text[offset - 1]) == kind)
					offset--;
			}

			public void GoToCurrentWordEnd() {
				string text = snapshot.text;
				if (offset >= text.Length || text[offset] == '\n')
					return;
				int kind = GetCharacterClass(text[offset]);
				while (offset < text.Length && GetCharacterClass(text[offset]) == kind)
					offset++;
			}

			public void GoToNextWordStart() {
				string text = snapshot.text;
				if (offset >= text.Length)
					return;
				if (text[offset] == '\n')
					offset++;
				else
					GoToCurrentWordEnd();
				while (offset < text.Length && GetCharacterClass(text[offset]) == 0)
					offset++;
			}

			public void GoToPreviousWordStart() {
				string text = snapshot.text;
				while (offset > 0 && GetCharacterClass(text[offset - 1]) == 0)
					offset--;
				if (offset == 0)
					return;
				if (text[offset - 1] == '\n') {
					offset--;
					return;
				}
				int kind = GetCharacterClass(text[offset - 1]);
				while (offset > 0 && GetCharacterClass(text[offset - 1]) == kind)
					offset--;
			}

			public char PeekCharacter() {
				return Character;
			}

			public char PeekCharacterReverse() {
				return offset > 0 ? snapshot.text[offset - 1] : '\0';
			}

			public char ReadCharacter() {
				return Read();
			}

			public char ReadCharacterReverse() {
				if (offset == 0)
					return '\0';
				return snapshot.text[--offset];
			}
		}
	}
}

namespace QuaneniaSoftware.Text.Implementation {

	/// <summary>A document of text: the current snapshot, the changes between snapshots, and the undo history.</summary>
	public class TextDocument : ITextDocument {

		private readonly List<TextChange> history = new List<TextChange>();
		private readonly TextDocumentUndoHistory undoHistory;
		private readonly PropertyDictionary properties = new PropertyDictionary();
		private TextSnapshot currentSnapshot;

		public TextDocument() : this(string.Empty) {
		}

		public TextDocument(string text) {
			currentSnapshot = new TextSnapshot(this, 0, NormalizeLineTerminators(text));
			undoHistory = new TextDocumentUndoHistory(this);
		}

		public event EventHandler<TextSnapshotChangingEventArgs> TextChanging;

		public event EventHandler<TextSnapshotChangedEventArgs> TextChanged;

		internal IList<TextChange> History {
			get { return history; }
		}

		public ITextSnapshot CurrentSnapshot {
			get { return currentSnapshot; }
		}

		public virtual bool IsReadOnly { get; set; }

		public ITextDocumentUndoHistory UndoHistory {
			get { return undoHistory; }
		}

		public PropertyDictionary Properties {
			get { return properties; }
		}

		/// <summary>Converts carriage return and carriage return-newline line breaks to newlines.</summary>
		public static string NormalizeLineTerminators(string text) {
			if (string.IsNullOrEmpty(text))
				return string.Empty;
			if (text.IndexOf('\r') < 0)
				return text;
			return text.Replace("\r\n", "\n").Replace('\r', '\n');
		}

		public ITextChange CreateTextChange(ITextChangeType type, ITextChangeOptions options) {
			return new TextChange(this, currentSnapshot, type, options);
		}

		public bool DeleteText(ITextChangeType type, int offset, int length) {
			return ReplaceText(type, offset, length, null, null);
		}

		public bool DeleteText(ITextChangeType type, int offset, int length, ITextChangeOptions options) {
			return ReplaceText(type, offset, length, null, options);
		}

		public bool DeleteText(ITextChangeType type, TextRange textRange, ITextChangeOptions options) {
			TextRange range = textRange.NormalizedTextRange;
			return ReplaceText(type, range.StartOffset, range.Length, null, options);
		}

		public bool InsertText(ITextChangeType type, int offset, string text) {
			return ReplaceText(type, offset, 0, text, null);
		}

		public bool InsertText(ITextChangeType type, int offset, string text, ITextChangeOptions options) {
			return ReplaceText(type, offset, 0, text, options);
		}

		public bool ReplaceText(ITextChangeType type, int offset, int length, string text) {
			return ReplaceText(type, offset, length, text, null);
		}

		public bool ReplaceText(ITextChangeType type, TextRange textRange, string text) {
			return ReplaceText(type, textRange, text, null);
		}

		public bool ReplaceText(ITextChangeType type, TextRange textRange, string text, ITextChangeOptions options) {
			TextRange range = textRange.NormalizedTextRange;
			return ReplaceText(type, range.StartOffset, range.Length, text, options);
		}

		public bool ReplaceText(ITextChangeType type, int offset, int length, string text, ITextChangeOptions options) {
			ITextChange change = CreateTextChange(type, options);
			change.ReplaceText(offset, length, text);
			return change.Apply();
		}

		public bool SetText(string text) {
			return SetText(TextChangeTypes.Custom, text);
		}

		/// <summary>Replaces all of the text; the caret of a view goes to the document start.</summary>
		public bool SetText(ITextChangeType type, string text) {
			TextChange change = new TextChange(this, currentSnapshot, type, null);
			change.IsProgrammaticTextReplacement = true;
			change.ReplaceText(0, currentSnapshot.Length, text);
			return change.Apply();
		}

		/// <summary>Returns whether the text range may not be changed; only a read-only document refuses changes here.</summary>
		public virtual bool IsTextRangeReadOnly(TextRange textRange) {
			return IsReadOnly;
		}

		/// <summary>Applies <paramref name="change"/> to the current snapshot; returns whether the text changed.</summary>
		internal bool ApplyChange(TextChange change) {
			if (change.Snapshot != currentSnapshot || change.IsApplied)
				return false;
			if (change.Options != null && change.Options.CheckReadOnly && !change.IsUndo && !change.IsRedo) {
				if (IsReadOnly)
					return false;
				foreach (ITextChangeOperation operation in change.Operations) {
					if (IsTextRangeReadOnly(new TextRange(operation.StartOffset, operation.DeletionEndOffset)))
						return false;
				}
			}

			TextSnapshotChangingEventArgs changing = new TextSnapshotChangingEventArgs(currentSnapshot, change);
			OnTextChanging(changing);
			if (changing.Cancel)
				return false;

			StringBuilder text = new StringBuilder(currentSnapshot.Text);
			foreach (ITextChangeOperation operation in change.Operations) {
				text.Remove(operation.StartOffset, operation.DeletedText.Length);
				text.Insert(operation.StartOffset, operation.InsertedText);
			}

			TextSnapshot oldSnapshot = currentSnapshot;
			history.Add(change);
			currentSnapshot = new TextSnapshot(this, history.Count, text.ToString());
			change.MarkApplied();
			if (!change.IsUndo && !change.IsRedo)
				undoHistory.Record(change);
			OnTextChanged(CreateTextChangedEventArgs(oldSnapshot, currentSnapshot, change));
			return true;
		}

		/// <summary>Creates the event data of a text change; editors pass richer data.</summary>
		protected virtual TextSnapshotChangedEventArgs CreateTextChangedEventArgs(ITextSnapshot oldSnapshot, ITextSnapshot newSnapshot, ITextChange change) {
			return new TextSnapshotChangedEventArgs(oldSnapshot, newSnapshot, change);
		}

		protected virtual void OnTextChanging(TextSnapshotChangingEventArgs e) {
			EventHandler<TextSnapshotChangingEventArgs> handler = TextChanging;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnTextChanged(TextSnapshotChangedEventArgs e) {
			EventHandler<TextSnapshotChangedEventArgs> handler = TextChanged;
			if (handler != null)
				handler(this, e);
		}
	}

	/// <summary>A document that has a syntax language, whose services (taggers, line commenters) act on it.</summary>
	public class CodeDocument : TextDocument, ICodeDocument {

		private ISyntaxLanguage language;

		public CodeDocument() {
		}

		public event EventHandler<EventArgs> LanguageChanged;

		public ISyntaxLanguage Language {
			get { return language ?? SyntaxLanguage.PlainText; }
			set {
				if (language == value)
					return;
				language = value;
				OnLanguageChanged(EventArgs.Empty);
			}
		}

		protected virtual void OnLanguageChanged(EventArgs e) {
			EventHandler<EventArgs> handler = LanguageChanged;
			if (handler != null)
				handler(this, e);
		}
	}
}
