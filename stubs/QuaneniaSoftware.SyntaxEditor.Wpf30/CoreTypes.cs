// Stand-in for the syntax editor core's contracts (QuaneniaSoftware.Windows.Controls.SyntaxEditor): the text and
// editor views, their lines, selection, position finder and scroller, the editor's document, and the enumerations,
// value types and event data that go with them. Compiled into QuaneniaSoftware.SyntaxEditor.Wpf30 with 054.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Text.Undo;
using QuaneniaSoftware.Text.Utility;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Adornments;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Outlining;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {

	/// <summary>The kinds of selection.</summary>
	public enum SelectionModes {
		None = 0,
		ContinuousStream = 1,
		Block = 2,
	}

	/// <summary>How a horizontal location is turned into a character.</summary>
	public enum LocationToPositionAlgorithm {
		/// <summary>The nearest character boundary.</summary>
		BestFit,
		/// <summary>The character the location lies over.</summary>
		Absolute,
	}

	/// <summary>How much of a view line is visible.</summary>
	public enum TextViewLineVisibility {
		Hidden,
		PartiallyVisible,
		FullyVisible,
	}

	/// <summary>What happened to a view line in the last layout.</summary>
	public enum TextViewLineChange {
		None,
		NewOrReformatted,
		Translated,
	}

	/// <summary>The character casings the case-change actions apply.</summary>
	public enum CharacterCasing {
		Normal,
		Upper,
		Lower,
		Proper,
		Toggle,
	}

	/// <summary>How long lines are wrapped.</summary>
	public enum WordWrapMode {
		None,
		Word,
		Character,
	}

	/// <summary>The state of macro recording.</summary>
	public enum MacroRecordingState {
		Inactive,
		Recording,
		Paused,
	}

	/// <summary>The location and size of text on a view, and the direction it flows in.</summary>
	public struct TextBounds : IEquatable<TextBounds> {

		private double x;
		private double y;
		private double width;
		private double height;
		private FlowDirection flowDirection;
		private bool isYInvalid;

		public TextBounds(double x, double y, double width, double height) : this(x, y, width, height, FlowDirection.LeftToRight) {
		}

		public TextBounds(double x, double y, double width, double height, FlowDirection flowDirection) {
			this.x = x;
			this.y = y;
			this.width = Math.Max(0, width);
			this.height = Math.Max(0, height);
			this.flowDirection = flowDirection;
			this.isYInvalid = false;
		}

		public TextBounds(Rect rect, FlowDirection flowDirection)
			: this(rect.IsEmpty ? 0 : rect.X, rect.IsEmpty ? 0 : rect.Y, rect.IsEmpty ? 0 : rect.Width, rect.IsEmpty ? 0 : rect.Height, flowDirection) {
		}

		public static TextBounds Empty {
			get { return new TextBounds(0, 0, 0, 0); }
		}

		public double X { get { return x; } }
		public double Y { get { return y; } }
		public double Width { get { return width; } }
		public double Height { get { return height; } }
		public double Left { get { return x; } }
		public double Top { get { return y; } }
		public double Right { get { return x + width; } }
		public double Bottom { get { return y + height; } }
		public FlowDirection FlowDirection { get { return flowDirection; } }

		public bool IsLeftToRight {
			get { return flowDirection == FlowDirection.LeftToRight; }
		}

		/// <summary>Gets or sets whether the vertical location is known (false for a line that is not laid out).</summary>
		public bool IsYValid {
			get { return !isYInvalid; }
			set { isYInvalid = !value; }
		}

		public Rect Rect {
			get { return new Rect(x, y, width, height); }
		}

		/// <summary>Joins <paramref name="bounds"/> to these bounds when they touch on the same row and flow the same way.</summary>
		public bool TryMerge(TextBounds bounds) {
			if (bounds.flowDirection != flowDirection || bounds.y != y || bounds.height != height)
				return false;
			if (bounds.x > Right + 0.5 || bounds.Right < x - 0.5)
				return false;
			double left = Math.Min(x, bounds.x);
			double right = Math.Max(Right, bounds.Right);
			x = left;
			width = right - left;
			return true;
		}

		public bool Equals(TextBounds other) {
			return x == other.x && y == other.y && width == other.width && height == other.height && flowDirection == other.flowDirection;
		}

		public override bool Equals(object obj) {
			return obj is TextBounds && Equals((TextBounds)obj);
		}

		public override int GetHashCode() {
			return x.GetHashCode() ^ y.GetHashCode() ^ width.GetHashCode() ^ height.GetHashCode();
		}
	}

	/// <summary>A line of a text view: the layout of a document line or of one wrapped part of it.</summary>
	public interface ITextViewLine : ITextRangeProvider {
		double Baseline { get; }
		Rect Bounds { get; }
		TextViewLineChange Change { get; }
		int CharacterCount { get; }
		int EndOffset { get; }
		int EndOffsetIncludingLineTerminator { get; }
		TextPosition EndPosition { get; }
		int FirstNonWhitespaceCharacterIndex { get; }
		int FirstNonWhitespaceOffset { get; }
		bool HasHardLineBreak { get; }
		int IndentAmount { get; }
		bool IsFirstLine { get; }
		bool IsLastLine { get; }
		TextPositionRange PositionRange { get; }
		SavePointChangeType SavePointChangeType { get; }
		Size Size { get; }
		TextSnapshotRange SnapshotRange { get; }
		int StartOffset { get; }
		TextPosition StartPosition { get; }
		string Text { get; set; }
		double TranslationY { get; }
		TextViewLineVisibility Visibility { get; }
		int WordWrapIndex { get; }
		int CharacterIndexToOffset(int characterIndex);
		TextPosition CharacterIndexToPosition(int characterIndex);
		TextBounds GetCharacterBounds(int offset);
		TextBounds GetCharacterBounds(TextPosition position);
		int GetCharacterColumn(int offset);
		int GetCharacterColumn(TextPosition position);
		TextBounds GetIntraTextSpacerBounds(object tagKey);
		TagSnapshotRange<IIntraTextSpacerTag> GetIntraTextSpacerTag(int characterIndex);
		IEnumerable<TagSnapshotRange<TTag>> GetIntraTextSpacerTags<TTag>() where TTag : IIntraTextSpacerTag;
		IList<TextBounds> GetTextBounds(TextRange textRange);
		IList<TextBounds> GetTextBounds(TextPositionRange positionRange);
		int OffsetToCharacterIndex(int offset);
		int PositionToCharacterIndex(TextPosition position);
	}

	/// <summary>The visible lines of a text view.</summary>
	public interface ITextViewLineCollection : IList<ITextViewLine> {
		int FullyVisibleCount { get; }
		TextSnapshotRange SnapshotRange { get; }
	}

	/// <summary>A layer of a text view that holds visuals (adornments, selection ...).</summary>
	public interface ITextViewLayer : IOrderable {
		FrameworkElement VisualElement { get; }
	}

	/// <summary>How view lines are formatted.</summary>
	public interface ITextViewLineFormattingOptions {
		WordWrapMode WordWrapMode { get; }
		bool IsWhitespaceVisible { get; }
	}

	/// <summary>A view that lays out and shows the text of a snapshot.</summary>
	public interface ITextView {
		ICollapsedRegionManager CollapsedRegionManager { get; }
		ITextSnapshot CurrentSnapshot { get; }
		PropertyDictionary Properties { get; }
		SyntaxEditor SyntaxEditor { get; }
		Rect TextAreaViewportBounds { get; }
		ITextViewLineFormattingOptions ViewLineFormattingOptions { get; }
		ITextViewLineCollection VisibleViewLines { get; }
		FrameworkElement VisualElement { get; }
		event RoutedEventHandler Closed;
		event RoutedEventHandler MarginsDestroyed;
		event EventHandler<TextViewTextAreaLayoutEventArgs> TextAreaLayout;
		ITagAggregator<T> CreateTagAggregator<T>() where T : ITag;
		IAdornmentLayer GetAdornmentLayer(AdornmentLayerDefinition layerDefinition);
		TextPosition OffsetToPosition(int offset);
		int PositionToOffset(TextPosition position);
		Rect TransformFromTextArea(Rect rect);
		Point TransformFromTextArea(Point point);
		Rect TransformToTextArea(Rect rect);
		Point TransformToTextArea(Point point);
	}

	/// <summary>A view that prints the text of a snapshot.</summary>
	public interface IPrinterView : ITextView {
		int PageNumber { get; }
	}

	/// <summary>Finds the positions that caret moves go to.</summary>
	public interface IEditorViewPositionFinder {
		TextPosition GetPositionForCharacterDelta(TextPosition position, int delta, bool canMoveToOtherLines, bool allowVirtualSpace);
		TextPosition GetPositionForLineDelta(TextPosition position, int delta, bool keepHorizontalLocation, bool allowVirtualSpace);
		TextPosition GetPositionForLineEnd(TextPosition position);
	}

	/// <summary>Scrolls an editor view.</summary>
	public interface IEditorViewScroller {
		void ScrollVerticallyByLine(int lineDelta);
		void ScrollHorizontallyByCharacter(int characterDelta);
		void ScrollToPosition(TextPosition position);
	}

	/// <summary>The selection of an editor view.</summary>
	public interface IEditorViewSelection {
		int EndOffset { get; set; }
		TextPosition EndPosition { get; set; }
		int FirstOffset { get; }
		TextPosition FirstPosition { get; }
		bool IsNormalized { get; }
		bool IsReadOnly { get; }
		bool IsZeroLength { get; }
		int LastOffset { get; }
		TextPosition LastPosition { get; }
		int Length { get; }
		SelectionModes Mode { get; }
		TextPositionRange PositionRange { get; set; }
		double PreferredHorizontalLocation { get; }
		TextSnapshotRange SnapshotRange { get; }
		int StartOffset { get; set; }
		TextPosition StartPosition { get; set; }
		TextRange TextRange { get; set; }
		IEditorViewSelectionState CaptureState();
		void Collapse();
		void CollapseLeft();
		void CollapseRight();
		bool Contains(int offset);
		bool Contains(TextPosition position);
		Range[] GetCharacterIndexRanges(bool allowWholeLines, int minimumLines);
		TextRange[] GetTextRanges();
		TextRange[] GetTextRanges(int minimumLines);
		void MoveDown();
		void MoveLeft();
		void MovePageDown();
		void MovePageUp();
		void MoveRight();
		void MoveToDocumentEnd();
		void MoveToDocumentStart();
		void MoveToLineEnd();
		void MoveToLineStart();
		void MoveToLineStartAfterIndentation();
		void MoveToMatchingBracket();
		void MoveToNextLineStartAfterIndentation();
		void MoveToNextWord();
		void MoveToPreviousLineStartAfterIndentation();
		void MoveToPreviousWord();
		void MoveToVisibleBottom();
		void MoveToVisibleTop();
		void MoveUp();
		void SelectAll();
		void SelectBlockDown();
		void SelectBlockLeft();
		void SelectBlockRight();
		void SelectBlockToNextWord();
		void SelectBlockToPreviousWord();
		void SelectBlockUp();
		void SelectDown();
		void SelectLeft();
		void SelectPageDown();
		void SelectPageUp();
		void SelectRange(int offset, int length);
		void SelectRange(int offset, int length, SelectionModes newMode);
		void SelectRange(TextRange newTextRange);
		void SelectRange(TextRange newTextRange, SelectionModes newMode);
		void SelectRange(TextPosition startPosition, TextPosition endPosition);
		void SelectRange(TextPositionRange positionRange);
		void SelectRange(TextPosition startPosition, TextPosition endPosition, SelectionModes newMode);
		void SelectRange(TextPositionRange positionRange, SelectionModes newMode);
		void SelectRange(TextPositionRange positionRange, SelectionModes newMode, bool updatePreferredHorizontalLocation);
		void SelectRight();
		void SelectToDocumentEnd();
		void SelectToDocumentStart();
		void SelectToLineEnd();
		void SelectToLineStart();
		void SelectToLineStartAfterIndentation();
		void SelectToMatchingBracket();
		void SelectToNextWord();
		void SelectToPreviousWord();
		void SelectToVisibleBottom();
		void SelectToVisibleTop();
		void SelectUp();
		void SelectWord();
	}

	/// <summary>A captured selection that can be put back.</summary>
	public interface IEditorViewSelectionState {
		void Restore();
	}

	/// <summary>What lies under a point of the editor.</summary>
	public interface IHitTestResult {
		HitTestResultType Type { get; }
		IEditorView View { get; }
		IEditorViewLine ViewLine { get; }
		int Offset { get; }
		TextPosition Position { get; }
		TagSnapshotRange<IIntraTextSpacerTag> IntraTextSpacerTag { get; }
		Point Location { get; }
	}

	/// <summary>A view of a syntax editor: the text, its selection and the edit actions that act on them.</summary>
	public interface IEditorView : ITextView {
		TextPosition FirstVisiblePosition { get; set; }
		int FirstVisibleX { get; set; }
		bool HasFocus { get; }
		bool IsActive { get; }
		EditorViewPlacement Placement { get; }
		IEditorViewPositionFinder PositionFinder { get; }
		IEditorViewScroller Scroller { get; }
		IEditorViewSearcher Searcher { get; }
		string SelectedText { get; }
		IEditorViewSelection Selection { get; }
		bool ScrollToCaretOnSelectionChange { get; set; }
		IEditorViewLine CurrentViewLine { get; }
		new IEditorViewLineCollection VisibleViewLines { get; }
		event RoutedEventHandler HasFocusChanged;
		event EventHandler<EditorViewSelectionEventArgs> SelectionChanged;
		void Activate();
		bool DeleteSelectedText(ITextChangeType type, ITextChangeOptions options);
		void EnsureVisible(TextPosition position);
		void ExecuteEditAction(IEditAction action);
		int FindNextWordStart();
		int FindPreviousWordStart();
		bool Focus();
		TextBounds GetCharacterBounds(TextPosition position);
		int GetCharacterColumn(int offset);
		int GetCharacterColumn(TextPosition position);
		Range[] GetCharacterIndexRanges(TextPositionRange positionRange, bool allowWholeLines, int minimumLines);
		TextRange GetCurrentWordTextRange();
		IEditorViewLine GetViewLine(int offset);
		IEditorViewLine GetViewLine(TextPosition position);
		IEditorViewLine GetViewLine(IEditorViewLine viewLine, int lineDelta);
		string GetVirtualCharacterFillString(TextPosition position, bool allowTabs);
		bool IsVirtualCharacter(TextPosition position, bool lineTerminatorsAreVirtual);
		bool IsVirtualLine(int lineIndex);
		bool IsVirtualLine(TextPosition position);
		/// <summary>Returns the position under a point of the screen.</summary>
		TextPosition LocationToPosition(Point screenLocation, LocationToPositionAlgorithm algorithm);
		void PasteFromClipboard();
		bool ReplaceSelectedText(ITextChangeType type, string text);
		bool ReplaceSelectedText(ITextChangeType type, string text, ITextChangeOptions options);
		void ResumeSelectionEvents(bool suppressEvent);
		void StartMouseSelection(MouseButtonEventArgs e);
		void SuspendSelectionEvents();
	}

	/// <summary>The document of a syntax editor.</summary>
	public interface IEditorDocument : ICodeDocument {
		bool AutoConvertTabsToSpaces { get; set; }
		string FileName { get; set; }
		IOutliningManager OutliningManager { get; }
		OutliningMode OutliningMode { get; set; }
		int TabSize { get; set; }
		WhitespaceTrimModes WhitespaceTrimModes { get; set; }
	}

	/// <summary>The text change options of an edit made in a view; the view is the change's source.</summary>
	public class EditorViewTextChangeOptions : TextChangeOptions {

		public EditorViewTextChangeOptions(IEditorView view) {
			View = view;
			Source = view;
			VirtualCharacterFill = true;
			if (view != null && view.Selection != null)
				SelectionPositionRange = view.Selection.PositionRange;
		}

		public IEditorView View { get; private set; }

		/// <summary>Gets or sets whether virtual space before the edit is filled with real whitespace.</summary>
		public bool VirtualCharacterFill { get; set; }

		/// <summary>Gets or sets whether the inserted text is selected after the change.</summary>
		public bool SelectInsertedText { get; set; }

		/// <summary>Gets or sets whether the text is inserted as a block, one line per selected line.</summary>
		public bool IsBlock { get; set; }
	}

	/// <summary>Event data before the text of the editor's document changes.</summary>
	public class EditorSnapshotChangingEventArgs : EventArgs {

		public EditorSnapshotChangingEventArgs(TextSnapshotChangingEventArgs e) {
			Snapshot = e.Snapshot;
			TextChange = e.TextChange;
		}

		public ITextSnapshot Snapshot { get; private set; }
		public ITextChange TextChange { get; private set; }
		public bool Cancel { get; set; }
	}

	/// <summary>Event data after the text of the editor's document changed.</summary>
	public class EditorSnapshotChangedEventArgs : TextSnapshotChangedEventArgs {

		public EditorSnapshotChangedEventArgs(TextSnapshotChangedEventArgs e) : base(e) {
		}
	}

	/// <summary>Event data when the editor's document is replaced.</summary>
	public class EditorDocumentChangedEventArgs : EventArgs {

		public EditorDocumentChangedEventArgs(IEditorDocument oldValue, IEditorDocument newValue) {
			OldValue = oldValue;
			NewValue = newValue;
		}

		public IEditorDocument OldValue { get; private set; }
		public IEditorDocument NewValue { get; private set; }
	}

	/// <summary>Event data when the language of the editor's document changes.</summary>
	public class EditorDocumentLanguageChangedEventArgs : EventArgs {

		public EditorDocumentLanguageChangedEventArgs(IEditorDocument document) {
			Document = document;
		}

		public IEditorDocument Document { get; private set; }
	}

	/// <summary>Event data when the active view changes.</summary>
	public class EditorViewChangedEventArgs : RoutedEventArgs {

		public EditorViewChangedEventArgs(IEditorView oldValue, IEditorView newValue) {
			OldValue = oldValue;
			NewValue = newValue;
		}

		public IEditorView OldValue { get; private set; }
		public IEditorView NewValue { get; private set; }
	}

	/// <summary>Event data that names a text view.</summary>
	public class TextViewEventArgs : RoutedEventArgs {

		public TextViewEventArgs(ITextView view) {
			View = view;
		}

		public ITextView View { get; private set; }
	}

	/// <summary>Event data after a text view laid out its text area.</summary>
	public class TextViewTextAreaLayoutEventArgs : EventArgs {

		public TextViewTextAreaLayoutEventArgs(ITextView view) {
			View = view;
		}

		public ITextView View { get; private set; }
	}

	/// <summary>Event data when text is cut, copied or dragged out of the editor.</summary>
	public class CutCopyDragEventArgs : RoutedEventArgs {

		public CutCopyDragEventArgs(CutCopyDragAction action, IDataStore dataStore) {
			Action = action;
			DataStore = dataStore;
		}

		public CutCopyDragAction Action { get; private set; }
		public IDataStore DataStore { get; private set; }
	}

	/// <summary>What a paste or drop event reports.</summary>
	public enum PasteDragDropAction {
		Paste,
		PasteComplete,
		DragEnter,
		DragOver,
		DragDrop,
		DragDropComplete,
	}

	/// <summary>Event data when text is pasted or dropped into the editor; a handler may change or clear the text.</summary>
	public class PasteDragDropEventArgs : RoutedEventArgs {

		public PasteDragDropEventArgs(PasteDragDropAction action, IDataStore dataStore, string text) {
			Action = action;
			DataStore = dataStore;
			Text = text;
		}

		public PasteDragDropAction Action { get; private set; }
		public IDataStore DataStore { get; private set; }
		public string Text { get; set; }
	}
}
