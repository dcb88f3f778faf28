using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using QuaneniaSoftware.Text.Undo;
using QuaneniaSoftware.Text.Utility;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Margins;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {
	/// <summary>
	/// Represents a margin that displays the highlighting and selection for logical lines that are visible in a <c>SyntaxEditor</c>.
	/// </summary>
	[DesignTimeVisible(false)]
	[TemplatePart(Name = "PART_Presenter", Type = typeof(CustomDrawElement))]
	public partial class EditorSelectionMargin : Control, IEditorViewMargin {
		
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static EditorSelectionMargin() {
			SavedChangesMarkBrushProperty = DependencyProperty.Register("SavedChangesMarkBrush", typeof(Brush), typeof(EditorSelectionMargin), new FrameworkPropertyMetadata(DispatcherHelper.CreateSolidBrush(Color.FromArgb(255, 108, 226, 108))));
			UnsavedChangesMarkBrushProperty = DependencyProperty.Register("UnsavedChangesMarkBrush", typeof(Brush), typeof(EditorSelectionMargin), new FrameworkPropertyMetadata(DispatcherHelper.CreateSolidBrush(Color.FromArgb(255, 255, 238, 98))));
			Control.IsTabStopProperty.OverrideMetadata(typeof(EditorSelectionMargin), new FrameworkPropertyMetadata(false));
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EditorSelectionMargin), new FrameworkPropertyMetadata(typeof(EditorSelectionMargin)));
			UIElement.FocusableProperty.OverrideMetadata(typeof(EditorSelectionMargin), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorSelectionMargin"/> class.
		/// </summary>
		/// <param name="view">The <c>IEditorView</c> that owns the editor selection margin.</param>
		public EditorSelectionMargin(IEditorView view) {
			this.view = view;
			Cursor = SyntaxEditor.GetRightArrowCursor();
			view.MarginsDestroyed += OnViewMarginsDestroyed;
			view.TextAreaLayout += OnViewTextAreaLayout;
		}

		/// <summary>
		/// Gets the unique key.
		/// </summary>
		string IKeyedObject.Key { 
			get { return "editorSelection"; }
		}
		
		/// <summary>
		/// Occurs when custom drawing should occur for the underlying element.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">A <see cref="CustomDrawElementCustomDrawEventArgs"/> that contains event data.</param>
		private void OnCustomDraw(object sender, CustomDrawElementCustomDrawEventArgs e) {
			this.Draw(e.DrawingContext);
		}

		/// <summary>
		/// Occurs when the view's margins are destroyed and should be cleared.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">An <see cref="RoutedEventArgs"/> that contains the event data.</param>
		private void OnViewMarginsDestroyed(object sender, RoutedEventArgs e) {
			view.MarginsDestroyed -= OnViewMarginsDestroyed;
			view.TextAreaLayout -= OnViewTextAreaLayout;
		}

		/// <summary>
		/// Occurs when the view's text area is laid out.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">A <see cref="TextViewTextAreaLayoutEventArgs"/> that contains event data.</param>
		private void OnViewTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs e) {
			if (customDrawElement != null) {
				if (Visibility != Visibility.Visible) 
					return;
				customDrawElement.InvalidateVisual();
			}
		}

		/// <summary>
		/// Draws the element when it is in dynamic drawing mode.
		/// </summary>
		/// <param name="drawingContext">The <see cref="DrawingContext"/> to use for rendering.</param>
		private void Draw(DrawingContext drawingContext) {
			IEditorViewLineCollection viewLines = view.VisibleViewLines;
			foreach (IEditorViewLine viewLine in viewLines) {
				SavePointChangeType savePointChangeType = viewLine.SavePointChangeType;
				Brush brush = null;
				switch (savePointChangeType) {
					case SavePointChangeType.Unsaved:
						brush = UnsavedChangesMarkBrush;
						break;
					case SavePointChangeType.Saved:
						brush = SavedChangesMarkBrush;
						break;
				}
				if (brush != null) {
					Rect visualBounds = view.TransformFromTextArea(viewLine.Bounds);
					visualBounds = DispatcherHelper.GetTransformToDescendant(view.VisualElement, customDrawElement).TransformBounds(visualBounds);
					drawingContext.DrawRectangle(brush, null, new Rect(1, visualBounds.Y, Math.Max(1, customDrawElement.RenderSize.Width - 2), visualBounds.Height));
				}
			}
		}

		/// <summary>
		/// Gets or sets the brush used to mark lines which have been saved since they were last modified.
		/// </summary>
		/// <value>The brush used to mark lines which have been saved since they were last modified.</value>
		/// <value>The default value is a pale green.</value>
		public Brush SavedChangesMarkBrush {
			get { return (Brush)GetValue(SavedChangesMarkBrushProperty); }
			set { SetValue(SavedChangesMarkBrushProperty, value); }
		}

		/// <summary>
		/// Gets or sets the brush used to mark lines which have not yet been saved.
		/// </summary>
		/// <value>The brush used to mark lines which have not yet been saved.</value>
		/// <value>The default value is a pale yellow.</value>
		public Brush UnsavedChangesMarkBrush {
			get { return (Brush)GetValue(UnsavedChangesMarkBrushProperty); }
			set { SetValue(UnsavedChangesMarkBrushProperty, value); }
		}

		/// <summary>
		/// Called when the template's tree has been generated.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			// Unwire events
			if (customDrawElement != null) {
				customDrawElement.CustomDraw -= OnCustomDraw;
			}

			customDrawElement = GetTemplateChild("PART_Presenter") as CustomDrawElement;

			// Wire events
			if (customDrawElement != null) {
				customDrawElement.CustomDraw += OnCustomDraw;
			}
		}

		/// <summary>
		/// Called when a mouse button has been pressed.
		/// </summary>
		/// <param name="e">A <see cref="MouseButtonEventArgs"/> that contains the event data.</param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
			base.OnMouseLeftButtonDown(e);

			if (e.Handled)
				return;

			// Forward the event to the view so it can handle selection
			view.StartMouseSelection(e);
		}

		/// <summary>
		/// Gets the margin's orderings.
		/// </summary>
		/// <value>The margin's <see cref="Ordering"/> instances.</value>
		public virtual IEnumerable<Ordering> Orderings {
			get {
				return new Ordering[] { new Ordering("editorSelection", OrderPlacement.Before) };
			}
		}

		/// <summary>
		/// Gets the placement of the margin.
		/// </summary>
		/// <value>An <see cref="EditorViewMarginPlacement"/> indicating the placement of the margin.</value>
		public virtual EditorViewMarginPlacement Placement { 
			get { return EditorViewMarginPlacement.ScrollableLeft; }
		}

		/// <summary>
		/// Gets the visual element that represents the margin.
		/// </summary>
		/// <value>The visual element that represents the margin.</value>
		public FrameworkElement VisualElement { 
			get { return this; }
		}
	}
}
