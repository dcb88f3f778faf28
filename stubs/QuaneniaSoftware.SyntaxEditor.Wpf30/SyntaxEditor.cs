// Stand-in for the syntax editor control (QuaneniaSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor): holds the
// document, the views (through 054's EditorViewManager), the caret, IntelliPrompt sessions, macro recording and the
// options the edit actions read. Its template (the theme XAML) is not in the suite; the views work without it.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives;

[assembly: XmlnsDefinition("http://schemas.quaneniasoftware.com/winfx/xaml/syntaxeditor", "QuaneniaSoftware.Windows.Controls.SyntaxEditor")]
[assembly: XmlnsDefinition("http://schemas.quaneniasoftware.com/winfx/xaml/syntaxeditor", "QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives")]

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {

	/// <summary>A code editor control: one document shown in up to four split views.</summary>
	[TemplatePart(Name = "PART_ViewHost", Type = typeof(EditorViewHost))]
	[ContentProperty("Document")]
	public class SyntaxEditor : Control {

		public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register("Document", typeof(IEditorDocument), typeof(SyntaxEditor), new FrameworkPropertyMetadata(null, OnDocumentPropertyChanged));
		public static readonly DependencyProperty IsLineNumberMarginVisibleProperty = DependencyProperty.Register("IsLineNumberMarginVisible", typeof(bool), typeof(SyntaxEditor), new FrameworkPropertyMetadata(false, OnViewOptionPropertyChanged));
		public static readonly DependencyProperty IsWordWrapEnabledProperty = DependencyProperty.Register("IsWordWrapEnabled", typeof(bool), typeof(SyntaxEditor), new FrameworkPropertyMetadata(false, OnViewOptionPropertyChanged));
		public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register("ZoomLevel", typeof(double), typeof(SyntaxEditor), new FrameworkPropertyMetadata(1.0, OnViewOptionPropertyChanged, CoerceZoomLevel));
		public static readonly DependencyProperty HorizontalSplitPercentageProperty = DependencyProperty.Register("HorizontalSplitPercentage", typeof(double), typeof(SyntaxEditor), new FrameworkPropertyMetadata(0.0, OnHorizontalSplitPercentagePropertyChanged));
		public static readonly DependencyProperty VerticalSplitPercentageProperty = DependencyProperty.Register("VerticalSplitPercentage", typeof(double), typeof(SyntaxEditor), new FrameworkPropertyMetadata(0.0, OnVerticalSplitPercentagePropertyChanged));

		public static readonly RoutedEvent ActiveViewChangedEvent = EventManager.RegisterRoutedEvent("ActiveViewChanged", RoutingStrategy.Bubble, typeof(EventHandler<EditorViewChangedEventArgs>), typeof(SyntaxEditor));
		public static readonly RoutedEvent CutCopyDragEvent = EventManager.RegisterRoutedEvent("CutCopyDrag", RoutingStrategy.Bubble, typeof(EventHandler<CutCopyDragEventArgs>), typeof(SyntaxEditor));
		public static readonly RoutedEvent PasteDragDropEvent = EventManager.RegisterRoutedEvent("PasteDragDrop", RoutingStrategy.Bubble, typeof(EventHandler<PasteDragDropEventArgs>), typeof(SyntaxEditor));
		public static readonly RoutedEvent ViewClosedEvent = EventManager.RegisterRoutedEvent("ViewClosed", RoutingStrategy.Bubble, typeof(EventHandler<TextViewEventArgs>), typeof(SyntaxEditor));
		public static readonly RoutedEvent ViewOpenedEvent = EventManager.RegisterRoutedEvent("ViewOpened", RoutingStrategy.Bubble, typeof(EventHandler<TextViewEventArgs>), typeof(SyntaxEditor));
		public static readonly RoutedEvent ViewSplitAddedEvent = EventManager.RegisterRoutedEvent("ViewSplitAdded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SyntaxEditor));
		public static readonly RoutedEvent ViewSplitMovedEvent = EventManager.RegisterRoutedEvent("ViewSplitMoved", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SyntaxEditor));
		public static readonly RoutedEvent ViewSplitRemovedEvent = EventManager.RegisterRoutedEvent("ViewSplitRemoved", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SyntaxEditor));

		private static Cursor reversedTextCursor;

		private readonly EditorViewManager viewManager = new EditorViewManager();
		private readonly Caret caret;
		private readonly IntelliPromptSessionManager intelliPrompt = new IntelliPromptSessionManager();
		private readonly MacroRecording macroRecording;
		private readonly RenderingCache renderingCache;
		private readonly List<object> services = new List<object>();
		private EditorViewHost viewHost;
		private EditorView hostedView;
		private int updateCount;
		private double characterWidth;
		private double spaceWidth;
		private readonly UniversalTimer caretTimer;

		static SyntaxEditor() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(SyntaxEditor), new FrameworkPropertyMetadata(typeof(SyntaxEditor)));
			FontFamilyProperty.OverrideMetadata(typeof(SyntaxEditor), new FrameworkPropertyMetadata(new FontFamily(GetSourceCodeFontFamilyName()), OnViewOptionPropertyChanged));
			FontSizeProperty.OverrideMetadata(typeof(SyntaxEditor), new FrameworkPropertyMetadata(13.0, OnViewOptionPropertyChanged));
		}

		public SyntaxEditor() {
			caret = new Caret(this);
			caretTimer = new UniversalTimer(caret.Tick);
			caret.AddBlinked(delegate { caretTimer.Change(caret.BlinkInterval, caret.BlinkInterval); });
			caret.AddVisibilityChanged(delegate {
				foreach (EditorView view in viewManager.Views)
					view.UpdateCaret();
			});
			macroRecording = new MacroRecording(this);
			Document = new EditorDocument();
			renderingCache = new RenderingCache(this);
			UpdateFontMetrics();
			MinZoomLevel = 0.5;
			MaxZoomLevel = 4.0;
			CanSplitHorizontally = true;
			CanSplitVertically = true;
			CanMoveCaretToNextLineAtLineEnd = true;
			CanMoveCaretToPreviousLineAtLineStart = true;
			CanCutCopyDragWithHtml = true;
			CanCutCopyDragWithRtf = true;
			CanCutCopyBlankLineWhenNoSelection = true;
			ScrollToCaretOnSelectAll = true;
			IsImeEnabled = true;
			IsDragDropTextReselectEnabled = true;
			BlankLineCutCopyIndicator = string.Empty;
			ScrollBarAccelerationInterval = TimeSpan.FromMilliseconds(500);
			ScrollBarAccelerationMaximum = 10;
			PrintSettings = new PrintSettings();
			viewManager.ResetViews(this);
			UpdateHostedView();
		}

		/// <summary>Occurs after the document was replaced.</summary>
		public event EventHandler<EditorDocumentChangedEventArgs> DocumentChanged;

		/// <summary>Occurs after the language of the document changed.</summary>
		public event EventHandler<EditorDocumentLanguageChangedEventArgs> DocumentLanguageChanged;

		/// <summary>Occurs before the text of the document changes.</summary>
		public event EventHandler<EditorSnapshotChangingEventArgs> DocumentTextChanging;

		/// <summary>Occurs after the text of the document changed.</summary>
		public event EventHandler<EditorSnapshotChangedEventArgs> DocumentTextChanged;

		/// <summary>Occurs after the text of the document changed, before <see cref="DocumentTextChanged"/>; for the editor's own parts.</summary>
		internal event EventHandler<EditorSnapshotChangedEventArgs> DocumentTextChangedInternal;

		#region Document and text

		public IEditorDocument Document {
			get { return (IEditorDocument)GetValue(DocumentProperty); }
			set { SetValue(DocumentProperty, value); }
		}

		/// <summary>Gets or sets all of the document's text.</summary>
		public string Text {
			get { return Document != null ? Document.CurrentSnapshot.Text : string.Empty; }
			set {
				if (Document == null)
					Document = new EditorDocument();
				Document.SetText(TextChangeTypes.Custom, value);
			}
		}

		public bool IsDocumentReadOnly {
			get { return Document == null || Document.IsReadOnly; }
		}

		private static void OnDocumentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((SyntaxEditor)d).OnDocumentChanged((IEditorDocument)e.OldValue, (IEditorDocument)e.NewValue);
		}

		private void OnDocumentChanged(IEditorDocument oldDocument, IEditorDocument newDocument) {
			if (oldDocument != null) {
				oldDocument.TextChanging -= OnDocumentTextChanging;
				oldDocument.TextChanged -= OnDocumentTextChanged;
				oldDocument.LanguageChanged -= OnDocumentLanguageChanged;
			}
			if (newDocument != null) {
				newDocument.TextChanging += OnDocumentTextChanging;
				newDocument.TextChanged += OnDocumentTextChanged;
				newDocument.LanguageChanged += OnDocumentLanguageChanged;
			}
			intelliPrompt.CloseAllSessions();
			foreach (EditorView view in viewManager.Views)
				view.OnDocumentChanged(newDocument);
			EventHandler<EditorDocumentChangedEventArgs> handler = DocumentChanged;
			if (handler != null)
				handler(this, new EditorDocumentChangedEventArgs(oldDocument, newDocument));
		}

		private void OnDocumentTextChanging(object sender, TextSnapshotChangingEventArgs e) {
			EditorSnapshotChangingEventArgs args = new EditorSnapshotChangingEventArgs(e);
			EventHandler<EditorSnapshotChangingEventArgs> handler = DocumentTextChanging;
			if (handler != null)
				handler(this, args);
			if (args.Cancel)
				e.Cancel = true;
		}

		private void OnDocumentTextChanged(object sender, TextSnapshotChangedEventArgs e) {
			viewManager.ForwardSnapshotChange(e);
			EditorSnapshotChangedEventArgs args = new EditorSnapshotChangedEventArgs(e);
			EventHandler<EditorSnapshotChangedEventArgs> handler = DocumentTextChangedInternal;
			if (handler != null)
				handler(this, args);
			handler = DocumentTextChanged;
			if (handler != null)
				handler(this, args);
		}

		private void OnDocumentLanguageChanged(object sender, EventArgs e) {
			intelliPrompt.CloseAllSessions();
			viewManager.NotifyRangeDeleted();
			EventHandler<EditorDocumentLanguageChangedEventArgs> handler = DocumentLanguageChanged;
			if (handler != null)
				handler(this, new EditorDocumentLanguageChangedEventArgs(Document));
		}

		#endregion

		#region Views

		/// <summary>Gets the view that has (or last had) the focus.</summary>
		public IEditorView ActiveView {
			get { return viewManager.ActiveView; }
		}

		public ICaret Caret {
			get { return caret; }
		}

		public IEditorView GetView(EditorViewPlacement placement) {
			return viewManager.GetView(placement);
		}

		public IEnumerable<IEditorView> Views {
			get {
				foreach (EditorView view in viewManager.Views)
					yield return view;
			}
		}

		public bool CanSplitHorizontally { get; set; }

		public bool CanSplitVertically { get; set; }

		public double HorizontalSplitPercentage {
			get { return (double)GetValue(HorizontalSplitPercentageProperty); }
			set { SetValue(HorizontalSplitPercentageProperty, value); }
		}

		public double VerticalSplitPercentage {
			get { return (double)GetValue(VerticalSplitPercentageProperty); }
			set { SetValue(VerticalSplitPercentageProperty, value); }
		}

		public bool HasHorizontalSplit {
			get { return viewManager.GetView(EditorViewPlacement.Upper) != null; }
			set { HorizontalSplitPercentage = value ? (HorizontalSplitPercentage > 0 ? HorizontalSplitPercentage : EditorViewHost.DefaultSplitPercentage) : 0; }
		}

		public bool HasVerticalSplit {
			get { return viewManager.GetView(EditorViewPlacement.Left) != null; }
			set { VerticalSplitPercentage = value ? (VerticalSplitPercentage > 0 ? VerticalSplitPercentage : EditorViewHost.DefaultSplitPercentage) : 0; }
		}

		private static void OnHorizontalSplitPercentagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			SyntaxEditor editor = (SyntaxEditor)d;
			editor.viewManager.UpdateHorizontalSplit(editor);
		}

		private static void OnVerticalSplitPercentagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			SyntaxEditor editor = (SyntaxEditor)d;
			editor.viewManager.UpdateVerticalSplit(editor);
		}

		/// <summary>Adds <paramref name="added"/> to and removes <paramref name="removed"/> from the view host.</summary>
		internal void a(EditorView added, EditorView removed) {
			if (removed != null)
				RaiseEvent(new TextViewEventArgs(removed) { RoutedEvent = ViewClosedEvent, Source = this });
			if (viewHost != null)
				viewHost.RebuildViews();
			UpdateHostedView();
		}

		/// <summary>Makes <paramref name="view"/> the active view.</summary>
		internal void a(EditorView view) {
			IEditorView oldView = viewManager.ActiveView;
			viewManager.ActiveView = view;
			if (oldView != view)
				RaiseEvent(new EditorViewChangedEventArgs(oldView, view) { RoutedEvent = ActiveViewChangedEvent, Source = this });
		}

		public override void OnApplyTemplate() {
			viewManager.DetachViews();
			base.OnApplyTemplate();
			viewHost = GetTemplateChild("PART_ViewHost") as EditorViewHost;
			if (viewHost != null)
				viewHost.RebuildViews();
			UpdateHostedView();
			viewManager.AttachViews();
		}

		/// <summary>
		/// Shows the default view as the editor's own child when no template view host shows the views (the theme
		/// templates are not in the suite); split views need the view host.
		/// </summary>
		private void UpdateHostedView() {
			EditorView view = viewHost == null ? viewManager.GetView(EditorViewPlacement.Default) : null;
			if (view == hostedView)
				return;
			if (hostedView != null)
				RemoveVisualChild(hostedView);
			hostedView = view;
			if (hostedView != null)
				AddVisualChild(hostedView);
			InvalidateMeasure();
		}

		protected override int VisualChildrenCount {
			get { return base.VisualChildrenCount + (hostedView != null ? 1 : 0); }
		}

		protected override Visual GetVisualChild(int index) {
			if (hostedView != null && index == base.VisualChildrenCount)
				return hostedView;
			return base.GetVisualChild(index);
		}

		protected override Size MeasureOverride(Size constraint) {
			Size size = base.MeasureOverride(constraint);
			if (hostedView != null) {
				hostedView.Measure(constraint);
				size = new Size(Math.Max(size.Width, hostedView.DesiredSize.Width), Math.Max(size.Height, hostedView.DesiredSize.Height));
			}
			return size;
		}

		protected override Size ArrangeOverride(Size arrangeBounds) {
			Size size = base.ArrangeOverride(arrangeBounds);
			if (hostedView != null)
				hostedView.Arrange(new Rect(arrangeBounds));
			return arrangeBounds;
		}

		#endregion

		#region Options

		public bool IsLineNumberMarginVisible {
			get { return (bool)GetValue(IsLineNumberMarginVisibleProperty); }
			set { SetValue(IsLineNumberMarginVisibleProperty, value); }
		}

		public bool IsWordWrapEnabled {
			get { return (bool)GetValue(IsWordWrapEnabledProperty); }
			set { SetValue(IsWordWrapEnabledProperty, value); }
		}

		public double ZoomLevel {
			get { return (double)GetValue(ZoomLevelProperty); }
			set { SetValue(ZoomLevelProperty, value); }
		}

		public double MinZoomLevel { get; set; }

		public double MaxZoomLevel { get; set; }

		public DataTemplate ZoomLevelIndicatorTemplate { get; set; }

		public bool AreLineModificationMarksVisible { get; set; }
		public string BlankLineCutCopyIndicator { get; set; }
		public bool CanCutCopyBlankLineWhenNoSelection { get; set; }
		public bool CanCutCopyDragWithHtml { get; set; }
		public bool CanCutCopyDragWithRtf { get; set; }
		public bool CanMoveCaretToNextLineAtLineEnd { get; set; }
		public bool CanMoveCaretToPreviousLineAtLineStart { get; set; }
		public bool CanScrollPastDocumentEnd { get; set; }
		public bool IsCollapsibleRegionHighlightingEnabled { get; set; }
		public bool IsDragDropTextReselectEnabled { get; set; }
		public bool IsImeEnabled { get; set; }
		public bool IsOverwriteModeActive { get; set; }
		public bool IsVirtualSpaceAtLineEndEnabled { get; set; }
		public bool IsWhitespaceVisible { get; set; }
		public TimeSpan ScrollBarAccelerationInterval { get; set; }
		public int ScrollBarAccelerationMaximum { get; set; }
		public DataTemplate ScrollBarTrayLeftTemplate { get; set; }
		public DataTemplate ScrollBarTrayRightTemplate { get; set; }
		public bool ScrollToCaretOnSelectAll { get; set; }
		public bool SelectionCollapsesOnCopy { get; set; }
		public bool SelectionCollapsesToAnchor { get; set; }
		public Brush VisibleWhitespaceForeground { get; set; }
		public PrintSettings PrintSettings { get; set; }

		/// <summary>Returns whether selections of <paramref name="mode"/> may be made.</summary>
		public bool IsSelectionModeAllowed(SelectionModes mode) {
			return mode == SelectionModes.ContinuousStream || mode == SelectionModes.Block;
		}

		private static object CoerceZoomLevel(DependencyObject d, object value) {
			SyntaxEditor editor = (SyntaxEditor)d;
			double zoom = (double)value;
			if (editor.MaxZoomLevel > 0)
				zoom = Math.Max(editor.MinZoomLevel, Math.Min(editor.MaxZoomLevel, zoom));
			return zoom;
		}

		private static void OnViewOptionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			SyntaxEditor editor = (SyntaxEditor)d;
			if (editor.renderingCache == null)
				return;
			editor.renderingCache.Initialize(editor);
			editor.UpdateFontMetrics();
			editor.viewManager.NotifyRangeDeleted();
			editor.viewManager.RefreshViews();
		}

		#endregion

		#region Fonts and rendering

		internal RenderingCache RenderingCache {
			get { return renderingCache; }
		}

		/// <summary>Gets the width of a character of the editor's font (views apply the zoom level as a scale).</summary>
		public double CharacterWidth {
			get { return characterWidth; }
		}

		/// <summary>Gets the width of a space of the editor's font.</summary>
		public double SpaceWidth {
			get { return spaceWidth; }
		}

		private void UpdateFontMetrics() {
			Typeface typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
			double size = FontSize;
			GlyphTypeface glyphTypeface;
			if (typeface.TryGetGlyphTypeface(out glyphTypeface)) {
				ushort glyph;
				spaceWidth = glyphTypeface.CharacterToGlyphMap.TryGetValue(' ', out glyph) ? glyphTypeface.AdvanceWidths[glyph] * size : size * 0.6;
				characterWidth = glyphTypeface.CharacterToGlyphMap.TryGetValue('W', out glyph) ? glyphTypeface.AdvanceWidths[glyph] * size : size * 0.6;
			}
			else {
				spaceWidth = size * 0.6;
				characterWidth = size * 0.6;
			}
		}

		/// <summary>Returns the name of the font family that source code is shown in.</summary>
		public static string GetSourceCodeFontFamilyName() {
			return "Consolas, Courier New";
		}

		/// <summary>Gets the cursor shown over the margins, an arrow that points right.</summary>
		public static Cursor ReversedTextCursor {
			get {
				if (reversedTextCursor == null)
					reversedTextCursor = Cursors.Arrow;
				return reversedTextCursor;
			}
		}

		public static Cursor GetRightArrowCursor() {
			return ReversedTextCursor;
		}

		/// <summary>Returns what lies under <paramref name="point"/> (relative to the editor).</summary>
		public IHitTestResult HitTest(Point point) {
			foreach (EditorView view in viewManager.Views) {
				if (!view.IsVisible && viewHost != null)
					continue;
				Point local = TranslatePoint(point, view);
				Rect bounds = new Rect(view.RenderSize);
				if (view.RenderSize.Width > 0 && !bounds.Contains(local))
					continue;
				return view.HitTest(local);
			}
			return new ViewHitTestResult(HitTestResultType.Other, null, null, -1, TextPosition.Empty, null, point);
		}

		#endregion

		#region Services, IntelliPrompt, macros and updates

		public IIntelliPromptManager IntelliPrompt {
			get { return intelliPrompt; }
		}

		public MacroRecording MacroRecording {
			get { return macroRecording; }
		}

		/// <summary>Registers a service of the editor (beside the services of the document's language).</summary>
		public void RegisterService(object service) {
			if (service != null && !services.Contains(service))
				services.Add(service);
		}

		/// <summary>Returns the services of type <typeparamref name="T"/> of the editor and of the document's language.</summary>
		public IList<T> GetServices<T>() where T : class {
			List<T> result = new List<T>();
			foreach (object service in services) {
				T typed = service as T;
				if (typed != null)
					result.Add(typed);
			}
			if (Document != null && Document.Language != null) {
				foreach (T service in Document.Language.GetServices<T>()) {
					if (!result.Contains(service))
						result.Add(service);
				}
			}
			return result;
		}

		internal IList<T> h<T>() where T : class {
			return GetServices<T>();
		}

		/// <summary>Starts a batch of changes; views lay out again after the matching <see cref="EndUpdate"/>.</summary>
		public void BeginUpdate() {
			updateCount++;
		}

		public void EndUpdate() {
			if (updateCount > 0 && --updateCount == 0)
				viewManager.RefreshViews();
		}

		internal bool IsUpdating {
			get { return updateCount > 0; }
		}

		/// <summary>Starts an undo unit: the document changes until <see cref="EndUndoUnit"/> are undone as one.</summary>
		public void BeginUndoUnit() {
			if (Document != null)
				Document.UndoHistory.BeginUndoUnit();
		}

		public void EndUndoUnit() {
			if (Document != null)
				Document.UndoHistory.EndUndoUnit();
		}

		internal void i() {
			BeginUpdate();
		}

		internal void j() {
			EndUpdate();
		}

		#endregion

		#region Input

		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e) {
			base.OnGotKeyboardFocus(e);
			if (e.NewFocus == this && ActiveView != null)
				ActiveView.Focus();
		}

		#endregion
	}

	/// <summary>The settings of a printout.</summary>
	public class PrintSettings {

		public string DocumentTitle { get; set; }
	}

	/// <summary>Records and plays the edit actions of a macro.</summary>
	public class MacroRecording {

		private readonly SyntaxEditor editor;
		private MacroAction recordedAction;

		internal MacroRecording(SyntaxEditor editor) {
			this.editor = editor;
		}

		public MacroRecordingState State { get; private set; }

		/// <summary>Gets the last macro recorded.</summary>
		public MacroAction LastMacroAction { get; private set; }

		public void Record() {
			recordedAction = new MacroAction();
			State = MacroRecordingState.Recording;
		}

		public void Pause() {
			if (State == MacroRecordingState.Recording)
				State = MacroRecordingState.Paused;
		}

		public void Resume() {
			if (State == MacroRecordingState.Paused)
				State = MacroRecordingState.Recording;
		}

		public void Stop() {
			if (State == MacroRecordingState.Inactive)
				return;
			LastMacroAction = recordedAction;
			recordedAction = null;
			State = MacroRecordingState.Inactive;
		}

		public void Cancel() {
			recordedAction = null;
			State = MacroRecordingState.Inactive;
		}

		/// <summary>Adds an executed action to the macro being recorded.</summary>
		internal void Add(IEditAction action) {
			if (State == MacroRecordingState.Recording && recordedAction != null && action.CanRecordInMacro)
				recordedAction.Add(action);
		}
	}
}
