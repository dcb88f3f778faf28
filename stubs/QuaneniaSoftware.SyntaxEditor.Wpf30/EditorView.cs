// Stand-in for the syntax editor's views (QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.TextView and
// EditorView): a view lays out the visible lines through 054's TextViewLineLayoutManager, shows them in a text layer
// under its adornment layers, keeps a selection (054's EditorViewSelection), runs edit actions and turns key presses,
// typed text and mouse clicks into them. Positions and offsets are those of the document (no collapsed regions).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Text.Utility;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Adornments;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.TextFormatting;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {

	/// <summary>A view that lays out and shows the text of the editor's document.</summary>
	public abstract class TextView : FrameworkElement, ITextView {

		public static readonly RoutedEvent ClosedEvent = EventManager.RegisterRoutedEvent("Closed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextView));
		public static readonly RoutedEvent MarginsDestroyedEvent = EventManager.RegisterRoutedEvent("MarginsDestroyed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextView));

		private readonly SyntaxEditor syntaxEditor;
		private readonly PropertyDictionary properties = new PropertyDictionary();
		private readonly TextViewLayerStack layers = new TextViewLayerStack();
		private readonly TextLayer textLayer;
		private readonly LineFormattingOptions formattingOptions;
		private TextViewLineLayoutManager layoutManager;
		private ITagAggregator<IClassificationTag> classificationTagAggregator;
		private ITagAggregator<IIntraTextSpacerTag> intraTextSpacerTagAggregator;
		private CollapsedRegionManager collapsedRegionManager;
		private Rect textAreaBounds;

		protected TextView(SyntaxEditor syntaxEditor) {
			if (syntaxEditor == null) throw new ArgumentNullException("syntaxEditor");
			this.syntaxEditor = syntaxEditor;
			formattingOptions = new LineFormattingOptions(syntaxEditor);
			textLayer = new TextLayer();
			layers.AddLayer(textLayer);
			AddVisualChild(layers);
			ClipToBounds = true;
			layoutManager = new TextViewLineLayoutManager(CurrentSnapshot);
			layoutManager.AddLayoutInvalidated(OnLayoutInvalidated);
		}

		public event EventHandler<TextViewTextAreaLayoutEventArgs> TextAreaLayout;

		public event RoutedEventHandler Closed {
			add { AddHandler(ClosedEvent, value); }
			remove { RemoveHandler(ClosedEvent, value); }
		}

		public event RoutedEventHandler MarginsDestroyed {
			add { AddHandler(MarginsDestroyedEvent, value); }
			remove { RemoveHandler(MarginsDestroyedEvent, value); }
		}

		public SyntaxEditor SyntaxEditor {
			get { return syntaxEditor; }
		}

		public ITextSnapshot CurrentSnapshot {
			get {
				IEditorDocument document = syntaxEditor.Document;
				return document != null ? document.CurrentSnapshot : EmptyDocument.CurrentSnapshot;
			}
		}

		private static readonly TextDocument EmptyDocument = new TextDocument();

		public PropertyDictionary Properties {
			get { return properties; }
		}

		public ITextViewLineFormattingOptions ViewLineFormattingOptions {
			get { return formattingOptions; }
		}

		public FrameworkElement VisualElement {
			get { return this; }
		}

		/// <summary>Gets the bounds of the text area within the view.</summary>
		public Rect TextAreaViewportBounds {
			get { return textAreaBounds; }
		}

		/// <summary>Gets the horizontal scroll offset of the text area.</summary>
		protected virtual double HorizontalScrollOffset {
			get { return 0; }
		}

		public ICollapsedRegionManager CollapsedRegionManager {
			get {
				if (collapsedRegionManager == null)
					collapsedRegionManager = new CollapsedRegionManager(this);
				return collapsedRegionManager;
			}
		}

		internal TextViewLineLayoutManager LayoutManager {
			get { return layoutManager; }
		}

		internal ITagAggregator<IClassificationTag> ClassificationTagAggregator {
			get {
				if (classificationTagAggregator == null) {
					classificationTagAggregator = CreateTagAggregator<IClassificationTag>();
					classificationTagAggregator.TagsChanged += OnTagsChanged;
				}
				return classificationTagAggregator;
			}
		}

		internal ITagAggregator<IIntraTextSpacerTag> IntraTextSpacerTagAggregator {
			get {
				if (intraTextSpacerTagAggregator == null) {
					intraTextSpacerTagAggregator = CreateTagAggregator<IIntraTextSpacerTag>();
					intraTextSpacerTagAggregator.TagsChanged += OnTagsChanged;
				}
				return intraTextSpacerTagAggregator;
			}
		}

		public abstract ITextViewLineCollection VisibleViewLines { get; }

		public ITagAggregator<T> CreateTagAggregator<T>() where T : ITag {
			return new TextViewTagAggregator<T>(this);
		}

		public IAdornmentLayer GetAdornmentLayer(AdornmentLayerDefinition layerDefinition) {
			if (layerDefinition == null) throw new ArgumentNullException("layerDefinition");
			IAdornmentLayer layer = layers.FindLayerByKey(layerDefinition.Key) as IAdornmentLayer;
			if (layer == null) {
				AdornmentLayer adornmentLayer = new AdornmentLayer(this, layerDefinition);
				layers.AddLayer(adornmentLayer);
				layer = adornmentLayer;
			}
			return layer;
		}

		public TextPosition OffsetToPosition(int offset) {
			return CurrentSnapshot.OffsetToPosition(offset);
		}

		public int PositionToOffset(TextPosition position) {
			return CurrentSnapshot.PositionToOffset(position);
		}

		public Rect TransformFromTextArea(Rect rect) {
			if (rect.IsEmpty)
				return rect;
			return new Rect(TransformFromTextArea(rect.TopLeft), rect.Size);
		}

		public Point TransformFromTextArea(Point point) {
			return new Point(point.X + textAreaBounds.X - HorizontalScrollOffset, point.Y + textAreaBounds.Y);
		}

		public Rect TransformToTextArea(Rect rect) {
			if (rect.IsEmpty)
				return rect;
			return new Rect(TransformToTextArea(rect.TopLeft), rect.Size);
		}

		public Point TransformToTextArea(Point point) {
			return new Point(point.X - textAreaBounds.X + HorizontalScrollOffset, point.Y - textAreaBounds.Y);
		}

		/// <summary>Lays the layout of the range out again.</summary>
		internal void a(TextSnapshotRange snapshotRange) {
			if (snapshotRange.IsDeleted)
				layoutManager.RaiseLayoutInvalidated();
			else
				layoutManager.InvalidateRange(snapshotRange);
		}

		/// <summary>Takes the snapshot that a text change made.</summary>
		internal void a(ITextSnapshot snapshot, ITextChange change) {
			if (layoutManager.CurrentSnapshot == null || layoutManager.CurrentSnapshot.Document != snapshot.Document) {
				ResetLayoutManager();
				return;
			}
			layoutManager.UpdateSnapshot(snapshot, change);
			layoutManager.CommitSnapshot();
			layers.UpdateSnapshot(snapshot);
			OnSnapshotChanged(snapshot, change);
			InvalidateArrange();
		}

		/// <summary>Called after the view took a new snapshot.</summary>
		protected virtual void OnSnapshotChanged(ITextSnapshot snapshot, ITextChange change) {
		}

		internal void ResetLayoutManager() {
			layoutManager.RemoveLayoutInvalidated(OnLayoutInvalidated);
			layoutManager = new TextViewLineLayoutManager(CurrentSnapshot);
			layoutManager.AddLayoutInvalidated(OnLayoutInvalidated);
			layers.UpdateSnapshot(CurrentSnapshot);
			InvalidateArrange();
		}

		private void OnLayoutInvalidated(object sender, EventArgs e) {
			InvalidateArrange();
		}

		private void OnTagsChanged(object sender, TagsChangedEventArgs e) {
			a(e.SnapshotRange);
		}

		/// <summary>Returns the layout of the view line that holds <paramref name="offset"/>, or null.</summary>
		internal TextViewLineLayout GetLineLayout(int offset) {
			if (syntaxEditor.RenderingCache == null)
				return null;
			offset = Math.Max(0, Math.Min(offset, CurrentSnapshot.Length));
			return layoutManager.GetLineLayout(this, ClassificationTagAggregator, IntraTextSpacerTagAggregator, offset);
		}

		/// <summary>Returns the layouts of the lines that fit in <paramref name="size"/> from <paramref name="firstPosition"/>.</summary>
		internal LineLayoutCollection GetVisibleLayouts(Size size, TextPosition firstPosition) {
			return layoutManager.GetVisibleLines(this, ClassificationTagAggregator, IntraTextSpacerTagAggregator, size, firstPosition, false);
		}

		/// <summary>Puts the visuals of the laid-out lines into the text layer and tells the listeners.</summary>
		internal void ShowLayouts(IList<TextViewLineLayout> layouts) {
			Rect renderBounds = new Rect(HorizontalScrollOffset, 0, Math.Max(0, textAreaBounds.Width), Math.Max(0, textAreaBounds.Height));
			foreach (TextViewLineLayout layout in layouts)
				layout.RenderVisuals(this, renderBounds);
			textLayer.SetLayouts(layouts);
			EventHandler<TextViewTextAreaLayoutEventArgs> handler = TextAreaLayout;
			if (handler != null)
				handler(this, new TextViewTextAreaLayoutEventArgs(this));
		}

		/// <summary>Closes the view: its margins and adornments let go of it.</summary>
		internal virtual void Close() {
			RaiseEvent(new RoutedEventArgs(MarginsDestroyedEvent, this));
			RaiseEvent(new RoutedEventArgs(ClosedEvent, this));
			if (classificationTagAggregator != null) {
				classificationTagAggregator.TagsChanged -= OnTagsChanged;
				classificationTagAggregator.Dispose();
				classificationTagAggregator = null;
			}
			if (intraTextSpacerTagAggregator != null) {
				intraTextSpacerTagAggregator.TagsChanged -= OnTagsChanged;
				intraTextSpacerTagAggregator.Dispose();
				intraTextSpacerTagAggregator = null;
			}
		}

		protected override int VisualChildrenCount {
			get { return 1 + MarginCount + (VerticalScrollBarElement != null ? 1 : 0) + (HorizontalScrollBarElement != null ? 1 : 0); }
		}

		protected override Visual GetVisualChild(int index) {
			if (index == 0)
				return layers;
			if (index <= MarginCount)
				return GetMargin(index - 1);
			if (index == MarginCount + 1 && VerticalScrollBarElement != null)
				return VerticalScrollBarElement;
			return HorizontalScrollBarElement;
		}

		/// <summary>Gets the scroll bar shown right of the text area, or null.</summary>
		protected virtual FrameworkElement VerticalScrollBarElement {
			get { return null; }
		}

		/// <summary>Gets the scroll bar shown below the text area, or null.</summary>
		protected virtual FrameworkElement HorizontalScrollBarElement {
			get { return null; }
		}

		/// <summary>Gets the number of margins shown left of the text area.</summary>
		protected virtual int MarginCount {
			get { return 0; }
		}

		protected virtual FrameworkElement GetMargin(int index) {
			throw new ArgumentOutOfRangeException("index");
		}

		protected override Size MeasureOverride(Size availableSize) {
			double marginsWidth = 0;
			for (int index = 0; index < MarginCount; index++) {
				FrameworkElement margin = GetMargin(index);
				margin.Measure(availableSize);
				marginsWidth += margin.DesiredSize.Width;
			}
			layers.Measure(availableSize);
			if (VerticalScrollBarElement != null)
				VerticalScrollBarElement.Measure(availableSize);
			if (HorizontalScrollBarElement != null)
				HorizontalScrollBarElement.Measure(availableSize);
			double width = double.IsInfinity(availableSize.Width) ? marginsWidth + 200 : availableSize.Width;
			double height = double.IsInfinity(availableSize.Height) ? 200 : availableSize.Height;
			return new Size(width, height);
		}

		protected override Size ArrangeOverride(Size finalSize) {
			FrameworkElement verticalScrollBar = VerticalScrollBarElement;
			FrameworkElement horizontalScrollBar = HorizontalScrollBarElement;
			double right = finalSize.Width - (verticalScrollBar != null && verticalScrollBar.Visibility == Visibility.Visible ? verticalScrollBar.DesiredSize.Width : 0);
			double bottom = finalSize.Height - (horizontalScrollBar != null && horizontalScrollBar.Visibility == Visibility.Visible ? horizontalScrollBar.DesiredSize.Height : 0);
			right = Math.Max(0, right);
			bottom = Math.Max(0, bottom);
			if (verticalScrollBar != null)
				verticalScrollBar.Arrange(new Rect(right, 0, finalSize.Width - right, bottom));
			if (horizontalScrollBar != null)
				horizontalScrollBar.Arrange(new Rect(0, bottom, right, finalSize.Height - bottom));
			double x = 0;
			for (int index = 0; index < MarginCount; index++) {
				FrameworkElement margin = GetMargin(index);
				margin.Arrange(new Rect(x, 0, margin.DesiredSize.Width, bottom));
				x += margin.DesiredSize.Width;
			}
			textAreaBounds = new Rect(x, 0, Math.Max(0, right - x), bottom);
			layers.Arrange(textAreaBounds);
			layers.RenderTransform = new TranslateTransform(-HorizontalScrollOffset, 0);
			LayOutText(textAreaBounds.Size);
			return finalSize;
		}

		/// <summary>Lays out the lines that fit in the text area.</summary>
		protected abstract void LayOutText(Size textAreaSize);

		/// <summary>The options that view lines are formatted with.</summary>
		private sealed class LineFormattingOptions : ITextViewLineFormattingOptions {

			private readonly SyntaxEditor editor;

			internal LineFormattingOptions(SyntaxEditor editor) {
				this.editor = editor;
			}

			public WordWrapMode WordWrapMode {
				get { return editor.IsWordWrapEnabled ? WordWrapMode.Word : WordWrapMode.None; }
			}

			public bool IsWhitespaceVisible {
				get { return editor.IsWhitespaceVisible; }
			}
		}
	}

	/// <summary>A view of a <see cref="SyntaxEditor"/>: text, selection and caret, edited through edit actions.</summary>
	public class EditorView : TextView, IEditorView {

		public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(EventHandler<EditorViewSelectionEventArgs>), typeof(EditorView));
		public static readonly RoutedEvent HasFocusChangedEvent = EventManager.RegisterRoutedEvent("HasFocusChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EditorView));

		private readonly EditorViewPlacement placement;
		private readonly EditorViewSelection selection;
		private readonly EditorViewLineCollection visibleViewLines;
		private readonly PositionFinder positionFinder;
		private readonly Scroller scroller;
		private readonly EditorViewSearcher searcher;
		private readonly List<FrameworkElement> margins = new List<FrameworkElement>();
		private TextPosition firstVisiblePosition = TextPosition.Zero;
		private int firstVisibleX;
		private int selectionEventSuspendCount;
		private EditorViewSelectionEventArgs pendingSelectionEvent;
		private bool isMouseSelecting;
		private System.Windows.Shapes.Rectangle caretElement;
		private readonly EditorViewScrollBarManager scrollBarManager;

		private static readonly AdornmentLayerDefinition CaretLayerDefinition = new AdornmentLayerDefinition("Caret", new Ordering("Selection", OrderPlacement.After));

		static EditorView() {
			FocusableProperty.OverrideMetadata(typeof(EditorView), new FrameworkPropertyMetadata(true));
			CursorProperty.OverrideMetadata(typeof(EditorView), new FrameworkPropertyMetadata(Cursors.IBeam));
			EventManager.RegisterClassHandler(typeof(EditorView), SelectionChangedEvent, new EventHandler<EditorViewSelectionEventArgs>(OnSelectionChangedClassHandler), true);
		}

		public EditorView(SyntaxEditor syntaxEditor, EditorViewPlacement placement) : base(syntaxEditor) {
			this.placement = placement;
			visibleViewLines = new EditorViewLineCollection(this);
			positionFinder = new PositionFinder(this);
			scroller = new Scroller(this);
			searcher = new EditorViewSearcher(this);
			selection = new EditorViewSelection(this);
			ScrollToCaretOnSelectionChange = true;
			CreateMargins();
			scrollBarManager = new EditorViewScrollBarManager(this);
			AddVisualChild(scrollBarManager.GetVerticalScrollBar());
			AddVisualChild(scrollBarManager.GetHorizontalScrollBar());
			caretElement = new System.Windows.Shapes.Rectangle { Fill = SystemColors.WindowTextBrush, IsHitTestVisible = false, Visibility = Visibility.Collapsed };
			GetAdornmentLayer(CaretLayerDefinition).AddAdornment(caretElement, new Point(), this, null);
			TextAreaLayout += delegate { UpdateCaret(); };
		}

		/// <summary>Shows the caret at the selection end while the view is active, focused and the caret is in its visible blink phase.</summary>
		internal void UpdateCaret() {
			QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.Caret caret = (QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.Caret)SyntaxEditor.Caret;
			bool show = IsActive && IsKeyboardFocused && caret.IsVisible && visibleViewLines.Count > 0;
			TextBounds bounds = show ? GetCharacterBounds(selection.EndPosition) : TextBounds.Empty;
			if (!show || !bounds.IsYValid || bounds.Height <= 0) {
				caretElement.Visibility = Visibility.Collapsed;
				return;
			}
			double width = SyntaxEditor.IsOverwriteModeActive ? Math.Max(caret.OverwriteWidth, bounds.Width) : caret.InsertWidth;
			caretElement.Width = Math.Max(1, width);
			caretElement.Height = bounds.Height;
			Canvas.SetLeft(caretElement, Math.Round(bounds.IsLeftToRight ? bounds.Left : bounds.Right));
			Canvas.SetTop(caretElement, bounds.Top);
			caretElement.Visibility = Visibility.Visible;
		}

		public event EventHandler<EditorViewSelectionEventArgs> SelectionChanged {
			add { AddHandler(SelectionChangedEvent, value); }
			remove { RemoveHandler(SelectionChangedEvent, value); }
		}

		public event RoutedEventHandler HasFocusChanged {
			add { AddHandler(HasFocusChangedEvent, value); }
			remove { RemoveHandler(HasFocusChangedEvent, value); }
		}

		#region Properties

		public EditorViewPlacement Placement {
			get { return placement; }
		}

		public bool IsActive { get; internal set; }

		public bool CanSplitHorizontally { get; internal set; }

		public bool CanSplitVertically { get; internal set; }

		public bool HasFocus {
			get { return IsKeyboardFocused; }
		}

		public IEditorViewSelection Selection {
			get { return selection; }
		}

		public IEditorViewPositionFinder PositionFinder {
			get { return positionFinder; }
		}

		public IEditorViewScroller Scroller {
			get { return scroller; }
		}

		public IEditorViewSearcher Searcher {
			get { return searcher; }
		}

		public bool ScrollToCaretOnSelectionChange { get; set; }

		public override ITextViewLineCollection VisibleViewLines {
			get { return visibleViewLines; }
		}

		IEditorViewLineCollection IEditorView.VisibleViewLines {
			get { return visibleViewLines; }
		}

		/// <summary>Gets or sets the position shown at the top left of the text area.</summary>
		public TextPosition FirstVisiblePosition {
			get { return firstVisiblePosition; }
			set {
				int lineCount = CurrentSnapshot.Lines.Count;
				int line = Math.Max(0, Math.Min(value.Line, lineCount - 1));
				TextPosition position = new TextPosition(line, 0);
				if (position == firstVisiblePosition)
					return;
				firstVisiblePosition = position;
				InvalidateArrange();
			}
		}

		/// <summary>Gets or sets the horizontal scroll offset of the text area, in pixels.</summary>
		public int FirstVisibleX {
			get { return firstVisibleX; }
			set {
				value = Math.Max(0, value);
				if (value == firstVisibleX)
					return;
				firstVisibleX = value;
				InvalidateArrange();
			}
		}

		protected override double HorizontalScrollOffset {
			get { return firstVisibleX; }
		}

		/// <summary>Gets the text of the selection; the lines of a block selection are joined by line breaks.</summary>
		public string SelectedText {
			get {
				StringBuilder text = new StringBuilder();
				ITextSnapshot snapshot = CurrentSnapshot;
				TextRange[] ranges = selection.GetTextRanges();
				for (int index = 0; index < ranges.Length; index++) {
					if (index > 0)
						text.Append("\r\n");
					text.Append(snapshot.GetSubstring(ranges[index], LineTerminator.CarriageReturnNewline));
				}
				return text.ToString();
			}
		}

		public IEditorViewLine CurrentViewLine {
			get { return GetViewLine(selection.EndPosition); }
		}

		#endregion

		#region Editing

		public void Activate() {
			SyntaxEditor.a(this);
			Focus();
		}

		/// <summary>Runs <paramref name="action"/> when it can run, and records it when a macro is being recorded.</summary>
		public void ExecuteEditAction(IEditAction action) {
			if (action == null) throw new ArgumentNullException("action");
			if (!action.CanExecute(this))
				return;
			action.Execute(this);
			SyntaxEditor.MacroRecording.Add(action);
		}

		public void PasteFromClipboard() {
			ExecuteEditAction(new PasteFromClipboardAction());
		}

		public bool ReplaceSelectedText(ITextChangeType type, string text) {
			return ReplaceSelectedText(type, text, new EditorViewTextChangeOptions(this) { CheckReadOnly = true });
		}

		/// <summary>
		/// Replaces the selection with <paramref name="text"/>: a block selection line by line (one line of the text
		/// per selected line when the options say it is a block), else as one range, filling virtual space first.
		/// </summary>
		public bool ReplaceSelectedText(ITextChangeType type, string text, ITextChangeOptions options) {
			text = TextDocument.NormalizeLineTerminators(text);
			EditorViewTextChangeOptions viewOptions = options as EditorViewTextChangeOptions;
			ITextChange change = SyntaxEditor.Document.CreateTextChange(type, options);
			if (selection.Mode == SelectionModes.Block || (viewOptions != null && viewOptions.IsBlock)) {
				string[] lines = (viewOptions != null && viewOptions.IsBlock) ? text.Split('\n') : null;
				TextRange[] ranges = selection.GetTextRanges(lines != null ? lines.Length : 1);
				int delta = 0;
				for (int index = 0; index < ranges.Length; index++) {
					string lineText = lines != null ? (index < lines.Length ? lines[index] : string.Empty) : (index == 0 ? text : string.Empty);
					TextRange range = ranges[index].NormalizedTextRange;
					change.ReplaceText(range.StartOffset + delta, range.Length, lineText);
					delta += lineText.Length - range.Length;
				}
			}
			else {
				string fill = string.Empty;
				if (selection.IsZeroLength && (viewOptions == null || viewOptions.VirtualCharacterFill))
					fill = GetVirtualCharacterFillString(selection.EndPosition, true);
				TextRange range = selection.TextRange.NormalizedTextRange;
				change.ReplaceText(range.StartOffset, range.Length, fill + text);
				if (change.Apply()) {
					if (viewOptions != null && viewOptions.SelectInsertedText)
						selection.SelectRange(new TextRange(range.StartOffset + fill.Length, range.StartOffset + fill.Length + text.Length));
					return true;
				}
				return false;
			}
			return change.Apply();
		}

		public bool DeleteSelectedText(ITextChangeType type, ITextChangeOptions options) {
			if (selection.IsZeroLength)
				return false;
			ITextChange change = SyntaxEditor.Document.CreateTextChange(type, options);
			int delta = 0;
			foreach (TextRange textRange in selection.GetTextRanges()) {
				TextRange range = textRange.NormalizedTextRange;
				change.DeleteText(range.StartOffset + delta, range.Length);
				delta -= range.Length;
			}
			return change.Apply();
		}

		public void SuspendSelectionEvents() {
			selectionEventSuspendCount++;
		}

		/// <summary>Raises the selection change held back while suspended, unless <paramref name="suppressEvent"/>.</summary>
		public void ResumeSelectionEvents(bool suppressEvent) {
			if (selectionEventSuspendCount > 0)
				selectionEventSuspendCount--;
			if (selectionEventSuspendCount > 0)
				return;
			EditorViewSelectionEventArgs pending = pendingSelectionEvent;
			pendingSelectionEvent = null;
			if (pending != null && !suppressEvent) {
				EditorViewSelectionEventArgs args = new EditorViewSelectionEventArgs(pending);
				args.RoutedEvent = SelectionChangedEvent;
				args.Source = this;
				RaiseEvent(args);
			}
		}

		private static void OnSelectionChangedClassHandler(object sender, EditorViewSelectionEventArgs e) {
			EditorView view = (EditorView)sender;
			if (view.selectionEventSuspendCount > 0) {
				view.pendingSelectionEvent = e;
				e.Handled = true;
				return;
			}
			if (view.IsActive) {
				((QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.Caret)view.SyntaxEditor.Caret).ResumeBlinking();
			}
			if (view.ScrollToCaretOnSelectionChange && !view.isMouseSelecting)
				view.EnsureVisible(e.CaretPosition);
			view.UpdateCaret();
		}

		#endregion

		#region Lines, positions and words

		public IEditorViewLine GetViewLine(int offset) {
			TextViewLineLayout layout = GetLineLayout(offset);
			if (layout == null)
				return null;
			EditorViewLine line = new EditorViewLine(this, layout);
			line.SetVisibility(visibleViewLines.GetVisibility(layout));
			return line;
		}

		public IEditorViewLine GetViewLine(TextPosition position) {
			int lineCount = CurrentSnapshot.Lines.Count;
			if (position.Line >= lineCount)
				position = new TextPosition(lineCount - 1, int.MaxValue);
			return GetViewLine(PositionToOffset(position));
		}

		/// <summary>Returns the view line <paramref name="lineDelta"/> lines from <paramref name="viewLine"/>; null when a one-line move leaves the document.</summary>
		public IEditorViewLine GetViewLine(IEditorViewLine viewLine, int lineDelta) {
			if (viewLine == null)
				return null;
			IEditorViewLine line = viewLine;
			int length = CurrentSnapshot.Length;
			while (lineDelta != 0) {
				IEditorViewLine next;
				if (lineDelta > 0) {
					int endOffset = ((TextViewLine)line).Layout.EndOffset;
					next = (line.IsLastLine || endOffset > length) ? null : GetViewLine(endOffset);
					lineDelta--;
				}
				else {
					next = line.StartOffset > 0 ? GetViewLine(line.StartOffset - 1) : null;
					lineDelta++;
				}
				if (next == null || next.StartOffset == line.StartOffset)
					return line == viewLine ? null : line;
				line = next;
			}
			return line;
		}

		public bool IsVirtualLine(int lineIndex) {
			return lineIndex >= CurrentSnapshot.Lines.Count;
		}

		public bool IsVirtualLine(TextPosition position) {
			return IsVirtualLine(position.Line);
		}

		public TextPosition LocationToPosition(Point screenLocation, LocationToPositionAlgorithm algorithm) {
			Point location;
			try {
				location = PointFromScreen(screenLocation);
			}
			catch (InvalidOperationException) {
				return TextPosition.Zero;
			}
			IHitTestResult result = HitTest(location);
			return result.Position.IsEmpty ? selection.EndPosition : result.Position;
		}

		public bool IsVirtualCharacter(TextPosition position, bool lineTerminatorsAreVirtual) {
			ITextSnapshot snapshot = CurrentSnapshot;
			if (position.Line >= snapshot.Lines.Count)
				return true;
			int length = snapshot.Lines[position.Line].Length;
			return lineTerminatorsAreVirtual ? position.Character >= length : position.Character > length;
		}

		/// <summary>Returns the whitespace that fills the virtual space between the line end and <paramref name="position"/>.</summary>
		public string GetVirtualCharacterFillString(TextPosition position, bool allowTabs) {
			ITextSnapshot snapshot = CurrentSnapshot;
			if (position.Line >= snapshot.Lines.Count)
				return string.Empty;
			ITextSnapshotLine line = snapshot.Lines[position.Line];
			int count = position.Character - line.Length;
			if (count <= 0)
				return string.Empty;
			IEditorDocument document = SyntaxEditor.Document;
			if (allowTabs && document != null && !document.AutoConvertTabsToSpaces) {
				int tabSize = Math.Max(1, document.TabSize);
				int startColumn = GetCharacterColumn(new TextPosition(position.Line, line.Length));
				int endColumn = startColumn + count;
				StringBuilder fill = new StringBuilder();
				int column = startColumn;
				while ((column / tabSize + 1) * tabSize <= endColumn) {
					fill.Append('\t');
					column = (column / tabSize + 1) * tabSize;
				}
				fill.Append(' ', endColumn - column);
				return fill.ToString();
			}
			return new string(' ', count);
		}

		public int GetCharacterColumn(int offset) {
			return GetCharacterColumn(OffsetToPosition(offset));
		}

		/// <summary>Returns the column of <paramref name="position"/>, tabs counted up to the next tab stop.</summary>
		public int GetCharacterColumn(TextPosition position) {
			ITextSnapshot snapshot = CurrentSnapshot;
			if (position.Line >= snapshot.Lines.Count)
				return position.Character;
			string text = snapshot.Lines[position.Line].Text;
			int tabSize = SyntaxEditor.Document != null ? Math.Max(1, SyntaxEditor.Document.TabSize) : 4;
			int column = 0;
			for (int index = 0; index < position.Character; index++) {
				if (index < text.Length && text[index] == '\t')
					column = (column / tabSize + 1) * tabSize;
				else
					column++;
			}
			return column;
		}

		/// <summary>Returns, for each line of the range, the character indexes between the range's two columns.</summary>
		public Range[] GetCharacterIndexRanges(TextPositionRange positionRange, bool allowWholeLines, int minimumLines) {
			TextPositionRange range = positionRange.NormalizedTextPositionRange;
			int startColumn = Math.Min(GetCharacterColumn(positionRange.StartPosition), GetCharacterColumn(positionRange.EndPosition));
			int endColumn = Math.Max(GetCharacterColumn(positionRange.StartPosition), GetCharacterColumn(positionRange.EndPosition));
			int lastLine = Math.Max(range.EndPosition.Line, range.StartPosition.Line + minimumLines - 1);
			lastLine = Math.Min(lastLine, CurrentSnapshot.Lines.Count - 1);
			List<Range> result = new List<Range>();
			for (int line = range.StartPosition.Line; line <= lastLine; line++)
				result.Add(new Range(ColumnToCharacter(line, startColumn), ColumnToCharacter(line, endColumn)));
			return result.ToArray();
		}

		private int ColumnToCharacter(int line, int column) {
			string text = CurrentSnapshot.Lines[line].Text;
			int tabSize = SyntaxEditor.Document != null ? Math.Max(1, SyntaxEditor.Document.TabSize) : 4;
			int current = 0;
			int index = 0;
			while (index < text.Length && current < column) {
				current = text[index] == '\t' ? (current / tabSize + 1) * tabSize : current + 1;
				index++;
			}
			return index + Math.Max(0, column - current);
		}

		public TextBounds GetCharacterBounds(TextPosition position) {
			IEditorViewLine line = GetViewLine(position);
			return line != null ? line.GetCharacterBounds(position) : TextBounds.Empty;
		}

		private static int GetCharacterClass(char ch) {
			if (char.IsLetterOrDigit(ch) || ch == '_')
				return 1;
			if (char.IsWhiteSpace(ch))
				return 0;
			return 2;
		}

		/// <summary>Returns the offset of the start of the next word after the caret.</summary>
		public int FindNextWordStart() {
			ITextSnapshot snapshot = CurrentSnapshot;
			int offset = selection.EndOffset;
			int length = snapshot.Length;
			if (offset >= length)
				return length;
			if (snapshot[offset] == '\n')
				return offset + 1;
			int kind = GetCharacterClass(snapshot[offset]);
			while (offset < length && snapshot[offset] != '\n' && GetCharacterClass(snapshot[offset]) == kind)
				offset++;
			while (offset < length && snapshot[offset] != '\n' && char.IsWhiteSpace(snapshot[offset]))
				offset++;
			return offset;
		}

		/// <summary>Returns the offset of the start of the word before the caret.</summary>
		public int FindPreviousWordStart() {
			ITextSnapshot snapshot = CurrentSnapshot;
			int offset = selection.EndOffset;
			if (offset <= 0)
				return 0;
			if (snapshot[offset - 1] == '\n')
				return offset - 1;
			while (offset > 0 && snapshot[offset - 1] != '\n' && char.IsWhiteSpace(snapshot[offset - 1]))
				offset--;
			if (offset == 0 || snapshot[offset - 1] == '\n')
				return offset;
			int kind = GetCharacterClass(snapshot[offset - 1]);
			while (offset > 0 && snapshot[offset - 1] != '\n' && GetCharacterClass(snapshot[offset - 1]) == kind)
				offset--;
			return offset;
		}

		/// <summary>Returns the range of the word at the caret (the whitespace or symbols there when it is on none).</summary>
		public TextRange GetCurrentWordTextRange() {
			ITextSnapshot snapshot = CurrentSnapshot;
			int offset = selection.EndOffset;
			int length = snapshot.Length;
			if (length == 0)
				return new TextRange(0);
			int probe = (offset < length && snapshot[offset] != '\n') ? offset : Math.Max(0, offset - 1);
			if (snapshot[probe] == '\n')
				return new TextRange(offset);
			int kind = GetCharacterClass(snapshot[probe]);
			int start = probe;
			while (start > 0 && snapshot[start - 1] != '\n' && GetCharacterClass(snapshot[start - 1]) == kind)
				start--;
			int end = probe;
			while (end < length && snapshot[end] != '\n' && GetCharacterClass(snapshot[end]) == kind)
				end++;
			return new TextRange(start, end);
		}

		#endregion

		#region Scrolling and layout

		/// <summary>Scrolls so that <paramref name="position"/> is in view.</summary>
		public void EnsureVisible(TextPosition position) {
			int line = Math.Max(0, Math.Min(position.Line, CurrentSnapshot.Lines.Count - 1));
			int fullyVisible = visibleViewLines.FullyVisibleCount;
			if (line < firstVisiblePosition.Line)
				FirstVisiblePosition = new TextPosition(line, 0);
			else if (fullyVisible > 0 && line >= firstVisiblePosition.Line + fullyVisible)
				FirstVisiblePosition = new TextPosition(line - fullyVisible + 1, 0);
			if (RenderSize.Width > 0) {
				int column = GetCharacterColumn(position);
				double x = column * Math.Max(1, SyntaxEditor.CharacterWidth);
				double width = TextAreaViewportBounds.Width;
				if (x < firstVisibleX)
					FirstVisibleX = (int)x;
				else if (width > 0 && x > firstVisibleX + width - SyntaxEditor.CharacterWidth)
					FirstVisibleX = (int)(x - width + SyntaxEditor.CharacterWidth * 2);
			}
		}

		public void ScrollUp() { scroller.ScrollVerticallyByLine(-1); }
		public void ScrollDown() { scroller.ScrollVerticallyByLine(1); }
		public void ScrollLeft() { scroller.ScrollHorizontallyByCharacter(-1); }
		public void ScrollRight() { scroller.ScrollHorizontallyByCharacter(1); }
		public void ScrollPageUp() { ExecuteEditAction(new ScrollPageUpAction()); }
		public void ScrollPageDown() { ExecuteEditAction(new ScrollPageDownAction()); }

		protected override void LayOutText(Size textAreaSize) {
			if (textAreaSize.Width <= 0 || textAreaSize.Height <= 0) {
				visibleViewLines.SetLayouts(null, 0);
				return;
			}
			LineLayoutCollection layouts = GetVisibleLayouts(textAreaSize, firstVisiblePosition);
			visibleViewLines.SetLayouts(layouts, layouts != null ? layouts.FullyVisibleLineCount() : 0);
			ShowLayouts(layouts != null ? (IList<TextViewLineLayout>)layouts : new TextViewLineLayout[0]);
			UpdateScrollBars();
		}

		/// <summary>Sets the ranges and values of the scroll bars from the last layout (054's scroll bar manager).</summary>
		private void UpdateScrollBars() {
			scrollBarManager.UpdateScrollBarLayout();
			scrollBarManager.GetHorizontalScrollBar().Visibility = SyntaxEditor.IsWordWrapEnabled ? Visibility.Collapsed : Visibility.Visible;
			scrollBarManager.UpdateScrollRanges(true, true);
			scrollBarManager.SetHorizontalScrollValue(firstVisibleX);
			scrollBarManager.SyncVerticalScrollToPosition(firstVisiblePosition);
		}

		protected override FrameworkElement VerticalScrollBarElement {
			get { return scrollBarManager != null ? scrollBarManager.GetVerticalScrollBar() : null; }
		}

		protected override FrameworkElement HorizontalScrollBarElement {
			get { return scrollBarManager != null ? scrollBarManager.GetHorizontalScrollBar() : null; }
		}

		protected override void OnSnapshotChanged(ITextSnapshot snapshot, ITextChange change) {
			if (firstVisiblePosition.Line >= snapshot.Lines.Count)
				firstVisiblePosition = new TextPosition(Math.Max(0, snapshot.Lines.Count - 1), 0);
		}

		internal void OnDocumentChanged(IEditorDocument document) {
			ResetLayoutManager();
			firstVisiblePosition = TextPosition.Zero;
			firstVisibleX = 0;
			selection.StartOffset = 0;
		}

		#endregion

		#region Margins

		private void CreateMargins() {
			margins.Add(new EditorLineNumberMargin(this));
			margins.Add(new EditorSelectionMargin(this));
			foreach (FrameworkElement margin in margins)
				AddVisualChild(margin);
			UpdateMarginVisibility();
		}

		/// <summary>Shows the line number margin when the editor asks for it, and scales the view by the zoom level.</summary>
		internal void UpdateMarginVisibility() {
			margins[0].Visibility = SyntaxEditor.IsLineNumberMarginVisible ? Visibility.Visible : Visibility.Collapsed;
			double zoom = SyntaxEditor.ZoomLevel;
			LayoutTransform = zoom > 0 && zoom != 1 ? new ScaleTransform(zoom, zoom) : Transform.Identity;
		}

		protected override int MarginCount {
			get { return margins.Count; }
		}

		protected override FrameworkElement GetMargin(int index) {
			return margins[index];
		}

		internal override void Close() {
			base.Close();
			foreach (FrameworkElement margin in margins)
				RemoveVisualChild(margin);
			margins.Clear();
		}

		#endregion

		#region Obfuscated members called by the view manager

		/// <summary>Hides the view before all views are reset.</summary>
		internal void k() {
			Visibility = Visibility.Collapsed;
		}

		/// <summary>Closes the view before it is removed.</summary>
		internal void l() {
			Close();
		}

		/// <summary>Attaches the view after the editor's template was applied.</summary>
		internal void m() {
			Visibility = Visibility.Visible;
			InvalidateMeasure();
		}

		/// <summary>Detaches the view before the editor's template is applied.</summary>
		internal void n() {
			InvalidateMeasure();
		}

		/// <summary>Lays out and draws the view again.</summary>
		internal void o() {
			UpdateMarginVisibility();
			InvalidateMeasure();
			InvalidateArrange();
			InvalidateVisual();
		}

		/// <summary>Drops all line layouts (the whole document changed).</summary>
		internal void t() {
			Visibility = Visibility.Visible;
			LayoutManager.RaiseLayoutInvalidated();
		}

		#endregion

		#region Input

		/// <summary>Returns what lies under <paramref name="point"/> (relative to the view).</summary>
		internal IHitTestResult HitTest(Point point) {
			Rect textArea = TextAreaViewportBounds;
			if (!textArea.Contains(point) && RenderSize.Width > 0)
				return new ViewHitTestResult(point.X < textArea.X ? HitTestResultType.ViewMargin : HitTestResultType.Other, this, null, -1, TextPosition.Empty, null, point);
			Point local = TransformToTextArea(point);
			IEditorViewLine hitLine = null;
			foreach (IEditorViewLine line in visibleViewLines) {
				Rect bounds = line.Bounds;
				if (local.Y >= bounds.Top && local.Y < bounds.Bottom) {
					hitLine = line;
					break;
				}
			}
			if (hitLine == null) {
				if (visibleViewLines.Count > 0 && local.Y >= visibleViewLines[visibleViewLines.Count - 1].Bounds.Bottom)
					hitLine = visibleViewLines[visibleViewLines.Count - 1];
				else
					return new ViewHitTestResult(HitTestResultType.ViewTextArea, this, null, -1, TextPosition.Empty, null, point);
			}
			TextPosition position = hitLine.LocationToPosition(local.X, LocationToPositionAlgorithm.BestFit);
			int offset = PositionToOffset(position);
			int characterIndex = hitLine.LocationToCharacterIndex(local.X, LocationToPositionAlgorithm.Absolute);
			TagSnapshotRange<IIntraTextSpacerTag> spacer = hitLine.GetIntraTextSpacerTag(characterIndex);
			HitTestResultType type = spacer != null ? HitTestResultType.ViewTextAreaOverIntraTextSpacer
				: (characterIndex < hitLine.CharacterCount ? HitTestResultType.ViewTextAreaOverCharacter : HitTestResultType.ViewTextAreaOverLine);
			return new ViewHitTestResult(type, this, hitLine, offset, position, spacer, point);
		}

		/// <summary>Starts a selection of whole lines from a margin.</summary>
		public void StartMouseSelection(MouseButtonEventArgs e) {
			Activate();
			IHitTestResult result = HitTest(e.GetPosition(this));
			IEditorViewLine line = result.ViewLine;
			if (line == null) {
				Point local = TransformToTextArea(e.GetPosition(this));
				foreach (IEditorViewLine visibleLine in visibleViewLines) {
					if (local.Y >= visibleLine.Bounds.Top && local.Y < visibleLine.Bounds.Bottom)
						line = visibleLine;
				}
			}
			if (line != null)
				selection.SelectRange(new TextRange(line.StartOffset, line.EndOffsetIncludingLineTerminator));
			e.Handled = true;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
			base.OnMouseLeftButtonDown(e);
			if (e.Handled)
				return;
			Activate();
			IHitTestResult result = HitTest(e.GetPosition(this));
			if (result.Position.IsEmpty)
				return;
			if (e.ClickCount == 2)
				ExecuteEditAction(new SelectWordAction());
			else if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
				selection.EndPosition = result.Position;
			else
				selection.StartPosition = result.Position;
			isMouseSelecting = CaptureMouse();
			e.Handled = true;
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			if (!isMouseSelecting)
				return;
			IHitTestResult result = HitTest(e.GetPosition(this));
			if (!result.Position.IsEmpty)
				selection.EndPosition = result.Position;
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
			base.OnMouseLeftButtonUp(e);
			if (isMouseSelecting) {
				isMouseSelecting = false;
				ReleaseMouseCapture();
			}
		}

		protected override void OnMouseWheel(MouseWheelEventArgs e) {
			base.OnMouseWheel(e);
			if (e.Handled)
				return;
			scroller.ScrollVerticallyByLine(-e.Delta / 40);
			e.Handled = true;
		}

		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e) {
			base.OnGotKeyboardFocus(e);
			SyntaxEditor.a(this);
			((QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation.Caret)SyntaxEditor.Caret).ResumeBlinking();
			RaiseEvent(new RoutedEventArgs(HasFocusChangedEvent, this));
			UpdateCaret();
		}

		protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e) {
			base.OnLostKeyboardFocus(e);
			RaiseEvent(new RoutedEventArgs(HasFocusChangedEvent, this));
			UpdateCaret();
		}

		/// <summary>Inserts typed text (overwriting the next character in overwrite mode).</summary>
		protected override void OnTextInput(TextCompositionEventArgs e) {
			base.OnTextInput(e);
			if (e.Handled || string.IsNullOrEmpty(e.Text) || SyntaxEditor.Document == null)
				return;
			string text = e.Text;
			if (text == "\r" || text == "\n" || text == "\t" || text == "\b" || char.IsControl(text[0]))
				return;
			e.Handled = true;
			if (SyntaxEditor.IsOverwriteModeActive && selection.IsZeroLength && !IsVirtualCharacter(selection.EndPosition, true))
				selection.EndOffset = selection.EndOffset + 1;
			ReplaceSelectedText(TextChangeTypes.Typing, text);
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			if (e.Handled)
				return;
			IEditAction action = GetKeyAction(e.Key == Key.System ? e.SystemKey : e.Key, Keyboard.Modifiers);
			if (action != null) {
				ExecuteEditAction(action);
				e.Handled = true;
			}
		}

		/// <summary>Returns the edit action of a key press, or null.</summary>
		private static IEditAction GetKeyAction(Key key, ModifierKeys modifiers) {
			bool shift = (modifiers & ModifierKeys.Shift) != 0;
			bool control = (modifiers & ModifierKeys.Control) != 0;
			bool alt = (modifiers & ModifierKeys.Alt) != 0;
			switch (key) {
				case Key.Left:
					if (alt && shift) return new SelectBlockLeftAction();
					if (control) return shift ? (IEditAction)new SelectToPreviousWordAction() : new MoveToPreviousWordAction();
					return shift ? (IEditAction)new SelectLeftAction() : new MoveLeftAction();
				case Key.Right:
					if (alt && shift) return new SelectBlockRightAction();
					if (control) return shift ? (IEditAction)new SelectToNextWordAction() : new MoveToNextWordAction();
					return shift ? (IEditAction)new SelectRightAction() : new MoveRightAction();
				case Key.Up:
					if (alt && shift) return new SelectBlockUpAction();
					if (control) return new ScrollUpAction();
					return shift ? (IEditAction)new SelectUpAction() : new MoveUpAction();
				case Key.Down:
					if (alt && shift) return new SelectBlockDownAction();
					if (control) return new ScrollDownAction();
					return shift ? (IEditAction)new SelectDownAction() : new MoveDownAction();
				case Key.Home:
					if (control) return shift ? (IEditAction)new SelectToDocumentStartAction() : new MoveToDocumentStartAction();
					return shift ? (IEditAction)new SelectToLineStartAction() : new MoveToLineStartAction();
				case Key.End:
					if (control) return shift ? (IEditAction)new SelectToDocumentEndAction() : new MoveToDocumentEndAction();
					return shift ? (IEditAction)new SelectToLineEndAction() : new MoveToLineEndAction();
				case Key.PageUp:
					return shift ? (IEditAction)new SelectPageUpAction() : new MovePageUpAction();
				case Key.PageDown:
					return shift ? (IEditAction)new SelectPageDownAction() : new MovePageDownAction();
				case Key.Back:
					return control ? (IEditAction)new DeleteToLineStartAction() : new BackspaceAction();
				case Key.Delete:
					if (shift) return new CutToClipboardAction();
					return control ? (IEditAction)new DeleteToNextWordAction() : new DeleteAction();
				case Key.Enter:
					if (control) return shift ? (IEditAction)new OpenLineBelowAction() : new OpenLineAboveAction();
					return new InsertLineBreakAction();
				case Key.Tab:
					return shift ? (IEditAction)new RemoveTabStopOrOutdentAction() : new InsertTabStopOrIndentAction();
				case Key.Insert:
					if (control) return new CopyToClipboardAction();
					if (shift) return new PasteFromClipboardAction();
					return new ToggleOverwriteModeAction();
				case Key.Escape:
					return new CollapseSelectionAction();
			}
			if (!control)
				return null;
			switch (key) {
				case Key.A: return new SelectAllAction();
				case Key.C: return new CopyToClipboardAction();
				case Key.X: return new CutToClipboardAction();
				case Key.V: return new PasteFromClipboardAction();
				case Key.Z: return new EditActions.UndoAction();
				case Key.Y: return new RedoAction();
				case Key.L: return shift ? (IEditAction)new DeleteLineAction() : new CutLineToClipboardAction();
				case Key.U: return shift ? (IEditAction)new MakeUppercaseAction() : new MakeLowercaseAction();
				case Key.T: return shift ? (IEditAction)new TransposeWordsAction() : new TransposeCharactersAction();
				case Key.Space: return new RequestIntelliPromptCompletionSessionAction();
			}
			return null;
		}

		#endregion
	}
}

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation {

	/// <summary>A layer of a text view that follows the snapshots of the document.</summary>
	internal abstract class SnapshotLayer : FrameworkElement, ITextViewLayer {

		public abstract string Key { get; }

		public IEnumerable<Ordering> Orderings {
			get { return null; }
		}

		public FrameworkElement VisualElement {
			get { return this; }
		}

		/// <summary>Called after the view took a new snapshot.</summary>
		internal virtual void ProcessEditorSnapshotChanged(ITextSnapshot snapshot) {
		}
	}

	/// <summary>The layer that shows the background and text visuals of the laid-out lines.</summary>
	internal sealed class TextLayer : SnapshotLayer {

		private readonly VisualCollection visuals;
		private readonly ContainerVisual container = new ContainerVisual();

		internal TextLayer() {
			visuals = new VisualCollection(this);
			visuals.Add(container);
			IsHitTestVisible = false;
		}

		public override string Key {
			get { return "Text"; }
		}

		/// <summary>Shows the visuals of <paramref name="layouts"/>.</summary>
		internal void SetLayouts(IList<TextViewLineLayout> layouts) {
			container.Children.Clear();
			foreach (TextViewLineLayout layout in layouts) {
				if (layout.VisualBackground != null && VisualTreeHelper.GetParent(layout.VisualBackground) == null)
					container.Children.Add(layout.VisualBackground);
			}
			foreach (TextViewLineLayout layout in layouts) {
				if (layout.VisualForeground != null && VisualTreeHelper.GetParent(layout.VisualForeground) == null)
					container.Children.Add(layout.VisualForeground);
			}
		}

		protected override int VisualChildrenCount {
			get { return visuals.Count; }
		}

		protected override Visual GetVisualChild(int index) {
			return visuals[index];
		}
	}

	/// <summary>The visible lines of an editor view, from its last layout.</summary>
	internal sealed class EditorViewLineCollection : IEditorViewLineCollection, ITextViewLineCollection {

		private readonly EditorView view;
		private readonly List<IEditorViewLine> lines = new List<IEditorViewLine>();
		private int fullyVisibleCount;

		internal EditorViewLineCollection(EditorView view) {
			this.view = view;
		}

		internal void SetLayouts(IList<TextViewLineLayout> layouts, int fullyVisible) {
			lines.Clear();
			if (layouts != null) {
				for (int index = 0; index < layouts.Count; index++) {
					EditorViewLine line = new EditorViewLine(view, layouts[index]);
					line.SetVisibility(index < fullyVisible ? TextViewLineVisibility.FullyVisible : TextViewLineVisibility.PartiallyVisible);
					lines.Add(line);
				}
			}
			fullyVisibleCount = Math.Min(fullyVisible, lines.Count);
		}

		internal TextViewLineVisibility GetVisibility(TextViewLineLayout layout) {
			for (int index = 0; index < lines.Count; index++) {
				if (((TextViewLine)lines[index]).Layout == layout)
					return lines[index].Visibility;
			}
			return TextViewLineVisibility.Hidden;
		}

		public int FullyVisibleCount {
			get { return fullyVisibleCount; }
		}

		public TextSnapshotRange SnapshotRange {
			get {
				if (lines.Count == 0)
					return new TextSnapshotRange(view.CurrentSnapshot, 0);
				return new TextSnapshotRange(view.CurrentSnapshot, lines[0].StartOffset, lines[lines.Count - 1].EndOffsetIncludingLineTerminator);
			}
		}

		public double GetMaximumWidth() {
			double result = 0;
			foreach (IEditorViewLine line in lines)
				result = Math.Max(result, line.Size.Width);
			return result;
		}

		public IEditorViewLine this[int index] {
			get { return lines[index]; }
			set { throw new NotSupportedException(); }
		}

		ITextViewLine IList<ITextViewLine>.this[int index] {
			get { return lines[index]; }
			set { throw new NotSupportedException(); }
		}

		public int Count {
			get { return lines.Count; }
		}

		public bool IsReadOnly {
			get { return true; }
		}

		public int IndexOf(IEditorViewLine item) { return lines.IndexOf(item); }
		public bool Contains(IEditorViewLine item) { return lines.Contains(item); }
		public void CopyTo(IEditorViewLine[] array, int arrayIndex) { lines.CopyTo(array, arrayIndex); }
		public IEnumerator<IEditorViewLine> GetEnumerator() { return lines.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return lines.GetEnumerator(); }
		public void Add(IEditorViewLine item) { throw new NotSupportedException(); }
		public void Clear() { throw new NotSupportedException(); }
		public void Insert(int index, IEditorViewLine item) { throw new NotSupportedException(); }
		public bool Remove(IEditorViewLine item) { throw new NotSupportedException(); }
		public void RemoveAt(int index) { throw new NotSupportedException(); }

		int IList<ITextViewLine>.IndexOf(ITextViewLine item) { return lines.IndexOf(item as IEditorViewLine); }
		bool ICollection<ITextViewLine>.Contains(ITextViewLine item) { return lines.Contains(item as IEditorViewLine); }
		void ICollection<ITextViewLine>.CopyTo(ITextViewLine[] array, int arrayIndex) {
			for (int index = 0; index < lines.Count; index++)
				array[arrayIndex + index] = lines[index];
		}
		IEnumerator<ITextViewLine> IEnumerable<ITextViewLine>.GetEnumerator() {
			foreach (IEditorViewLine line in lines)
				yield return line;
		}
		void ICollection<ITextViewLine>.Add(ITextViewLine item) { throw new NotSupportedException(); }
		void IList<ITextViewLine>.Insert(int index, ITextViewLine item) { throw new NotSupportedException(); }
		bool ICollection<ITextViewLine>.Remove(ITextViewLine item) { throw new NotSupportedException(); }
	}
}
