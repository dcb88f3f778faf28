// Stand-in for the vendor text model's value types (QuaneniaSoftware.Text): positions, offsets and ranges of text,
// ranges tied to a snapshot, and the line terminators and tracking modes that go with them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace QuaneniaSoftware.Text {

	/// <summary>The line terminator written for each line break when text is read out of a snapshot.</summary>
	public enum LineTerminator {
		/// <summary>Line breaks are read as they are stored (a newline).</summary>
		None,
		Newline,
		CarriageReturn,
		CarriageReturnNewline,
		CarriageReturnLineFeed = CarriageReturnNewline,
	}

	/// <summary>How the edges of a range move when text is inserted right at them.</summary>
	[Flags]
	public enum TextRangeTrackingModes {
		/// <summary>Text inserted at the start or end of the range stays outside of it.</summary>
		Default = 0,
		ExpandFirstEdge = 1,
		ExpandLastEdge = 2,
		ExpandBothEdges = ExpandFirstEdge | ExpandLastEdge,
		/// <summary>The range is deleted when it becomes zero-length.</summary>
		DeleteWhenZeroLength = 4,
		/// <summary>The range is deleted when a deletion takes away one of its edges.</summary>
		DeleteWhenEdgeDeleted = 8,
	}

	/// <summary>An object that covers a range of text.</summary>
	public interface ITextRangeProvider {
		TextRange TextRange { get; }
	}

	/// <summary>A list of range providers sorted by offset, read by index.</summary>
	public interface IIndexedTextRangeProviderCollection {
		int GetCount();
		ITextRangeProvider GetItem(int index);
	}

	/// <summary>A range that follows the changes of its document, read in any later snapshot.</summary>
	public interface ITextVersionRange {
		TextRangeTrackingModes TrackingModes { get; }
		/// <summary>Returns the range in <paramref name="snapshot"/>, or a deleted range.</summary>
		TextSnapshotRange Translate(ITextSnapshot snapshot);
	}

	/// <summary>A range tied to the snapshot it was made in, translated through the document's changes.</summary>
	internal sealed class TextVersionRange : ITextVersionRange {

		private readonly TextSnapshotRange snapshotRange;

		internal TextVersionRange(TextSnapshotRange snapshotRange, TextRangeTrackingModes trackingModes) {
			this.snapshotRange = snapshotRange;
			TrackingModes = trackingModes;
		}

		public TextRangeTrackingModes TrackingModes { get; private set; }

		public TextSnapshotRange Translate(ITextSnapshot snapshot) {
			if (snapshotRange.IsDeleted)
				return TextSnapshotRange.Deleted;
			if ((TrackingModes & TextRangeTrackingModes.DeleteWhenEdgeDeleted) != 0
				&& TextSnapshotTranslator.IsEdgeDeleted(snapshotRange.Snapshot, snapshot, snapshotRange.TextRange.NormalizedTextRange))
				return TextSnapshotRange.Deleted;
			TextSnapshotRange result = snapshotRange.TranslateTo(snapshot, TrackingModes);
			if (result.IsZeroLength && !snapshotRange.IsZeroLength && (TrackingModes & TextRangeTrackingModes.DeleteWhenZeroLength) != 0)
				return TextSnapshotRange.Deleted;
			return result;
		}
	}

	/// <summary>A zero-based line and character.</summary>
	public struct TextPosition : IComparable<TextPosition>, IEquatable<TextPosition> {

		private readonly int line;
		private readonly int character;

		public TextPosition(int line, int character) {
			this.line = line;
			this.character = character;
		}

		/// <summary>Gets the position that stands for no position.</summary>
		public static TextPosition Empty {
			get { return new TextPosition(-1, -1); }
		}

		/// <summary>Gets the first position of a document.</summary>
		public static TextPosition Zero {
			get { return new TextPosition(0, 0); }
		}

		public int Line {
			get { return line; }
		}

		public int Character {
			get { return character; }
		}

		public bool IsEmpty {
			get { return line < 0 || character < 0; }
		}

		public int CompareTo(TextPosition other) {
			if (line != other.line)
				return line.CompareTo(other.line);
			return character.CompareTo(other.character);
		}

		public bool Equals(TextPosition other) {
			return line == other.line && character == other.character;
		}

		public override bool Equals(object obj) {
			return obj is TextPosition && Equals((TextPosition)obj);
		}

		public override int GetHashCode() {
			return (line << 12) ^ character;
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0},{1})", line, character);
		}

		public static bool operator ==(TextPosition left, TextPosition right) { return left.Equals(right); }
		public static bool operator !=(TextPosition left, TextPosition right) { return !left.Equals(right); }
		public static bool operator <(TextPosition left, TextPosition right) { return left.CompareTo(right) < 0; }
		public static bool operator >(TextPosition left, TextPosition right) { return left.CompareTo(right) > 0; }
		public static bool operator <=(TextPosition left, TextPosition right) { return left.CompareTo(right) <= 0; }
		public static bool operator >=(TextPosition left, TextPosition right) { return left.CompareTo(right) >= 0; }
	}

	/// <summary>A range between two positions; the end may come before the start.</summary>
	public struct TextPositionRange : IEquatable<TextPositionRange> {

		private TextPosition startPosition;
		private TextPosition endPosition;

		public TextPositionRange(TextPosition position) : this(position, position) {
		}

		public TextPositionRange(TextPosition startPosition, TextPosition endPosition) {
			this.startPosition = startPosition;
			this.endPosition = endPosition;
		}

		public TextPositionRange(int startLine, int startCharacter, int endLine, int endCharacter)
			: this(new TextPosition(startLine, startCharacter), new TextPosition(endLine, endCharacter)) {
		}

		/// <summary>Gets the range that stands for no range.</summary>
		public static TextPositionRange Empty {
			get { return new TextPositionRange(TextPosition.Empty); }
		}

		public TextPosition StartPosition {
			get { return startPosition; }
			set { startPosition = value; }
		}

		public TextPosition EndPosition {
			get { return endPosition; }
			set { endPosition = value; }
		}

		/// <summary>Gets the earlier of the two positions.</summary>
		public TextPosition FirstPosition {
			get { return IsNormalized ? startPosition : endPosition; }
		}

		/// <summary>Gets the later of the two positions.</summary>
		public TextPosition LastPosition {
			get { return IsNormalized ? endPosition : startPosition; }
		}

		public bool IsEmpty {
			get { return startPosition.IsEmpty || endPosition.IsEmpty; }
		}

		public bool IsNormalized {
			get { return startPosition <= endPosition; }
		}

		public bool IsZeroLength {
			get { return startPosition == endPosition; }
		}

		/// <summary>Gets the number of lines the range touches.</summary>
		public int Lines {
			get { return Math.Abs(endPosition.Line - startPosition.Line) + 1; }
		}

		public TextPositionRange NormalizedTextPositionRange {
			get { return new TextPositionRange(FirstPosition, LastPosition); }
		}

		/// <summary>Swaps the positions when the end comes before the start.</summary>
		public void Normalize() {
			this = NormalizedTextPositionRange;
		}

		public bool Contains(TextPosition position) {
			return position >= FirstPosition && position <= LastPosition;
		}

		/// <summary>Returns whether the two ranges share a position.</summary>
		public bool IntersectsWith(TextPositionRange range) {
			return FirstPosition <= range.LastPosition && range.FirstPosition <= LastPosition;
		}

		public bool Equals(TextPositionRange other) {
			return startPosition == other.startPosition && endPosition == other.endPosition;
		}

		public override bool Equals(object obj) {
			return obj is TextPositionRange && Equals((TextPositionRange)obj);
		}

		public override int GetHashCode() {
			return startPosition.GetHashCode() ^ (endPosition.GetHashCode() << 7);
		}

		public override string ToString() {
			return startPosition + "-" + endPosition;
		}

		public static bool operator ==(TextPositionRange left, TextPositionRange right) { return left.Equals(right); }
		public static bool operator !=(TextPositionRange left, TextPositionRange right) { return !left.Equals(right); }
	}

	/// <summary>A range between two offsets; the end may come before the start.</summary>
	public struct TextRange : IComparable<TextRange>, IEquatable<TextRange>, ICloneable, ITextRangeProvider {

		private int startOffset;
		private int endOffset;

		public TextRange(int offset) : this(offset, offset) {
		}

		public TextRange(int startOffset, int endOffset) {
			this.startOffset = startOffset;
			this.endOffset = endOffset;
		}

		/// <summary>Gets the range that stands for a range that no longer exists.</summary>
		public static TextRange Deleted {
			get { return new TextRange(-1, -1); }
		}

		public int StartOffset {
			get { return startOffset; }
			set { startOffset = value; }
		}

		public int EndOffset {
			get { return endOffset; }
			set { endOffset = value; }
		}

		/// <summary>Gets the end offset less the start offset (negative when not normalized).</summary>
		public int Length {
			get { return endOffset - startOffset; }
		}

		public int AbsoluteLength {
			get { return Math.Abs(endOffset - startOffset); }
		}

		public int FirstOffset {
			get { return Math.Min(startOffset, endOffset); }
		}

		public int LastOffset {
			get { return Math.Max(startOffset, endOffset); }
		}

		public bool IsDeleted {
			get { return startOffset < 0 || endOffset < 0; }
		}

		public bool IsNormalized {
			get { return startOffset <= endOffset; }
		}

		public bool IsZeroLength {
			get { return startOffset == endOffset; }
		}

		public TextRange NormalizedTextRange {
			get { return new TextRange(FirstOffset, LastOffset); }
		}

		/// <summary>Gets the range itself (a range provides its own range).</summary>
		TextRange ITextRangeProvider.TextRange {
			get { return this; }
		}

		/// <summary>Returns the range of <paramref name="length"/> characters from <paramref name="offset"/>.</summary>
		public static TextRange FromSpan(int offset, int length) {
			return new TextRange(offset, offset + length);
		}

		/// <summary>Returns the smallest normalized range that holds both ranges.</summary>
		public static TextRange Union(TextRange range1, TextRange range2) {
			return new TextRange(Math.Min(range1.FirstOffset, range2.FirstOffset), Math.Max(range1.LastOffset, range2.LastOffset));
		}

		/// <summary>Returns the normalized range that both ranges share, or <see cref="Deleted"/>.</summary>
		public static TextRange Intersect(TextRange range1, TextRange range2) {
			int first = Math.Max(range1.FirstOffset, range2.FirstOffset);
			int last = Math.Min(range1.LastOffset, range2.LastOffset);
			return first <= last ? new TextRange(first, last) : Deleted;
		}

		public void Normalize() {
			this = NormalizedTextRange;
		}

		/// <summary>Returns whether <paramref name="offset"/> lies in the range (its last offset excluded).</summary>
		public bool Contains(int offset) {
			return offset >= FirstOffset && offset < LastOffset;
		}

		public bool Contains(TextRange range) {
			return range.FirstOffset >= FirstOffset && range.LastOffset <= LastOffset;
		}

		/// <summary>Returns whether the two ranges share a character.</summary>
		public bool OverlapsWith(TextRange range) {
			return FirstOffset < range.LastOffset && range.FirstOffset < LastOffset;
		}

		/// <summary>Returns whether the two ranges share a character or touch.</summary>
		public bool IntersectsWith(TextRange range) {
			return FirstOffset <= range.LastOffset && range.FirstOffset <= LastOffset;
		}

		/// <summary>Translates the range from <paramref name="fromSnapshot"/> to <paramref name="toSnapshot"/>.</summary>
		public TextRange Translate(ITextSnapshot fromSnapshot, ITextSnapshot toSnapshot, TextRangeTrackingModes trackingModes) {
			if (IsDeleted || fromSnapshot == null || toSnapshot == null || fromSnapshot == toSnapshot)
				return this;
			bool normalized = IsNormalized;
			int first = TextSnapshotTranslator.TranslateOffset(fromSnapshot, toSnapshot, FirstOffset, (trackingModes & TextRangeTrackingModes.ExpandFirstEdge) == 0);
			int last = TextSnapshotTranslator.TranslateOffset(fromSnapshot, toSnapshot, LastOffset, (trackingModes & TextRangeTrackingModes.ExpandLastEdge) != 0);
			if (last < first)
				last = first;
			return normalized ? new TextRange(first, last) : new TextRange(last, first);
		}

		public object Clone() {
			return new TextRange(startOffset, endOffset);
		}

		public int CompareTo(TextRange other) {
			int result = FirstOffset.CompareTo(other.FirstOffset);
			return result != 0 ? result : LastOffset.CompareTo(other.LastOffset);
		}

		public bool Equals(TextRange other) {
			return startOffset == other.startOffset && endOffset == other.endOffset;
		}

		public override bool Equals(object obj) {
			return obj is TextRange && Equals((TextRange)obj);
		}

		public override int GetHashCode() {
			return startOffset ^ (endOffset << 16);
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "[{0}-{1}]", startOffset, endOffset);
		}

		public static bool operator ==(TextRange left, TextRange right) { return left.Equals(right); }
		public static bool operator !=(TextRange left, TextRange right) { return !left.Equals(right); }
	}

	/// <summary>An offset in one snapshot.</summary>
	public struct TextSnapshotOffset : IEquatable<TextSnapshotOffset> {

		private readonly ITextSnapshot snapshot;
		private readonly int offset;

		public TextSnapshotOffset(ITextSnapshot snapshot, int offset) {
			this.snapshot = snapshot;
			this.offset = offset;
		}

		public ITextSnapshot Snapshot {
			get { return snapshot; }
		}

		public int Offset {
			get { return offset; }
		}

		public bool IsDeleted {
			get { return snapshot == null || offset < 0; }
		}

		public TextPosition Position {
			get { return snapshot.OffsetToPosition(offset); }
		}

		/// <summary>Gets the line that holds the offset.</summary>
		public ITextSnapshotLine Line {
			get { return snapshot.Lines[snapshot.Lines.IndexOf(offset)]; }
		}

		public char Character {
			get { return offset < snapshot.Length ? snapshot[offset] : '\0'; }
		}

		public TextSnapshotOffset TranslateTo(ITextSnapshot toSnapshot, TextOffsetTrackingMode trackingMode) {
			if (IsDeleted || toSnapshot == snapshot)
				return this;
			return new TextSnapshotOffset(toSnapshot, TextSnapshotTranslator.TranslateOffset(snapshot, toSnapshot, offset, trackingMode == TextOffsetTrackingMode.Positive));
		}

		public bool Equals(TextSnapshotOffset other) {
			return snapshot == other.snapshot && offset == other.offset;
		}

		public override bool Equals(object obj) {
			return obj is TextSnapshotOffset && Equals((TextSnapshotOffset)obj);
		}

		public override int GetHashCode() {
			return offset;
		}

		public static bool operator ==(TextSnapshotOffset left, TextSnapshotOffset right) { return left.Equals(right); }
		public static bool operator !=(TextSnapshotOffset left, TextSnapshotOffset right) { return !left.Equals(right); }
	}

	/// <summary>Where an offset goes when text is inserted right at it.</summary>
	public enum TextOffsetTrackingMode {
		/// <summary>The offset stays before the inserted text.</summary>
		Negative,
		/// <summary>The offset moves after the inserted text.</summary>
		Positive,
	}

	/// <summary>A range in one snapshot.</summary>
	public struct TextSnapshotRange : IEquatable<TextSnapshotRange> {

		private readonly ITextSnapshot snapshot;
		private TextRange textRange;

		public TextSnapshotRange(ITextSnapshot snapshot, int offset) : this(snapshot, new TextRange(offset)) {
		}

		public TextSnapshotRange(ITextSnapshot snapshot, int startOffset, int endOffset) : this(snapshot, new TextRange(startOffset, endOffset)) {
		}

		public TextSnapshotRange(ITextSnapshot snapshot, TextRange textRange) {
			this.snapshot = snapshot;
			this.textRange = textRange;
		}

		public TextSnapshotRange(TextSnapshotOffset startSnapshotOffset, TextSnapshotOffset endSnapshotOffset)
			: this(startSnapshotOffset.Snapshot, new TextRange(startSnapshotOffset.Offset, endSnapshotOffset.Offset)) {
		}

		/// <summary>Gets the range that stands for a range that no longer exists.</summary>
		public static TextSnapshotRange Deleted {
			get { return new TextSnapshotRange(null, TextRange.Deleted); }
		}

		public ITextSnapshot Snapshot {
			get { return snapshot; }
		}

		public TextRange TextRange {
			get { return textRange; }
		}

		public int StartOffset {
			get { return textRange.StartOffset; }
		}

		public int EndOffset {
			get { return textRange.EndOffset; }
		}

		public int Length {
			get { return textRange.Length; }
		}

		public bool IsDeleted {
			get { return snapshot == null || textRange.IsDeleted; }
		}

		public bool IsZeroLength {
			get { return textRange.IsZeroLength; }
		}

		public TextSnapshotOffset StartSnapshotOffset {
			get { return new TextSnapshotOffset(snapshot, textRange.StartOffset); }
		}

		public TextSnapshotOffset EndSnapshotOffset {
			get { return new TextSnapshotOffset(snapshot, textRange.EndOffset); }
		}

		public TextPositionRange PositionRange {
			get { return new TextPositionRange(snapshot.OffsetToPosition(textRange.StartOffset), snapshot.OffsetToPosition(textRange.EndOffset)); }
		}

		/// <summary>Gets the text of the range, with newline line breaks.</summary>
		public string Text {
			get { return snapshot.GetSubstring(textRange, LineTerminator.Newline); }
		}

		public bool Contains(int offset) {
			return textRange.Contains(offset);
		}

		public bool OverlapsWith(TextSnapshotRange snapshotRange) {
			return textRange.OverlapsWith(snapshotRange.TranslateTo(snapshot, TextRangeTrackingModes.Default).TextRange);
		}

		public bool IntersectsWith(TextSnapshotRange snapshotRange) {
			return textRange.IntersectsWith(snapshotRange.TranslateTo(snapshot, TextRangeTrackingModes.Default).TextRange);
		}

		/// <summary>Returns the range translated into <paramref name="toSnapshot"/>.</summary>
		public TextSnapshotRange TranslateTo(ITextSnapshot toSnapshot, TextRangeTrackingModes trackingModes) {
			if (IsDeleted || toSnapshot == snapshot)
				return this;
			return new TextSnapshotRange(toSnapshot, textRange.Translate(snapshot, toSnapshot, trackingModes));
		}

		/// <summary>Returns a range that follows the changes of the document from this snapshot on.</summary>
		public ITextVersionRange ToVersionRange(TextRangeTrackingModes trackingModes) {
			return new TextVersionRange(this, trackingModes);
		}

		public bool Equals(TextSnapshotRange other) {
			return snapshot == other.snapshot && textRange == other.textRange;
		}

		public override bool Equals(object obj) {
			return obj is TextSnapshotRange && Equals((TextSnapshotRange)obj);
		}

		public override int GetHashCode() {
			return textRange.GetHashCode();
		}

		public override string ToString() {
			return textRange.ToString();
		}

		public static bool operator ==(TextSnapshotRange left, TextSnapshotRange right) { return left.Equals(right); }
		public static bool operator !=(TextSnapshotRange left, TextSnapshotRange right) { return !left.Equals(right); }

		public static explicit operator TextRange(TextSnapshotRange snapshotRange) {
			return snapshotRange.TextRange;
		}
	}

	/// <summary>A sorted list of snapshot ranges of one snapshot in which no two ranges overlap or touch.</summary>
	public class NormalizedTextSnapshotRangeCollection : IList<TextSnapshotRange> {

		private readonly List<TextSnapshotRange> ranges = new List<TextSnapshotRange>();

		public NormalizedTextSnapshotRangeCollection(TextSnapshotRange snapshotRange) : this(new TextSnapshotRange[] { snapshotRange }) {
		}

		public NormalizedTextSnapshotRangeCollection(IEnumerable<TextSnapshotRange> snapshotRanges, bool isNormalized) : this(snapshotRanges) {
		}

		public NormalizedTextSnapshotRangeCollection(IEnumerable<TextSnapshotRange> snapshotRanges) {
			if (snapshotRanges == null) throw new ArgumentNullException("snapshotRanges");
			List<TextSnapshotRange> sorted = new List<TextSnapshotRange>();
			foreach (TextSnapshotRange range in snapshotRanges) {
				if (!range.IsDeleted)
					sorted.Add(new TextSnapshotRange(range.Snapshot, range.TextRange.NormalizedTextRange));
			}
			sorted.Sort(delegate(TextSnapshotRange x, TextSnapshotRange y) { return x.TextRange.CompareTo(y.TextRange); });
			foreach (TextSnapshotRange range in sorted) {
				int last = ranges.Count - 1;
				if (last >= 0 && ranges[last].EndOffset >= range.StartOffset) {
					if (range.EndOffset > ranges[last].EndOffset)
						ranges[last] = new TextSnapshotRange(range.Snapshot, ranges[last].StartOffset, range.EndOffset);
				}
				else
					ranges.Add(range);
			}
		}

		public NormalizedTextSnapshotRangeCollection(ITextSnapshot snapshot, IEnumerable<TextRange> textRanges)
			: this(ToSnapshotRanges(snapshot, textRanges)) {
		}

		private static IEnumerable<TextSnapshotRange> ToSnapshotRanges(ITextSnapshot snapshot, IEnumerable<TextRange> textRanges) {
			foreach (TextRange textRange in textRanges)
				yield return new TextSnapshotRange(snapshot, textRange);
		}

		/// <summary>Returns the parts of <paramref name="snapshotRange"/> that none of these ranges covers.</summary>
		public NormalizedTextSnapshotRangeCollection GetInverse(TextSnapshotRange snapshotRange) {
			List<TextSnapshotRange> result = new List<TextSnapshotRange>();
			TextRange whole = snapshotRange.TextRange.NormalizedTextRange;
			int offset = whole.StartOffset;
			foreach (TextSnapshotRange range in ranges) {
				TextRange translated = range.TranslateTo(snapshotRange.Snapshot, TextRangeTrackingModes.Default).TextRange;
				if (translated.EndOffset <= offset || translated.StartOffset >= whole.EndOffset)
					continue;
				if (translated.StartOffset > offset)
					result.Add(new TextSnapshotRange(snapshotRange.Snapshot, offset, translated.StartOffset));
				offset = Math.Max(offset, translated.EndOffset);
			}
			if (offset < whole.EndOffset || result.Count == 0 && offset == whole.EndOffset && whole.IsZeroLength)
				result.Add(new TextSnapshotRange(snapshotRange.Snapshot, offset, whole.EndOffset));
			return new NormalizedTextSnapshotRangeCollection(result);
		}

		public TextSnapshotRange this[int index] {
			get { return ranges[index]; }
			set { throw new NotSupportedException(); }
		}

		public int Count {
			get { return ranges.Count; }
		}

		public bool IsReadOnly {
			get { return true; }
		}

		public void Add(TextSnapshotRange item) { throw new NotSupportedException(); }
		public void Clear() { throw new NotSupportedException(); }
		public void Insert(int index, TextSnapshotRange item) { throw new NotSupportedException(); }
		public bool Remove(TextSnapshotRange item) { throw new NotSupportedException(); }
		public void RemoveAt(int index) { throw new NotSupportedException(); }
		public bool Contains(TextSnapshotRange item) { return ranges.Contains(item); }
		public void CopyTo(TextSnapshotRange[] array, int arrayIndex) { ranges.CopyTo(array, arrayIndex); }
		public int IndexOf(TextSnapshotRange item) { return ranges.IndexOf(item); }
		public IEnumerator<TextSnapshotRange> GetEnumerator() { return ranges.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return ranges.GetEnumerator(); }
	}
}
