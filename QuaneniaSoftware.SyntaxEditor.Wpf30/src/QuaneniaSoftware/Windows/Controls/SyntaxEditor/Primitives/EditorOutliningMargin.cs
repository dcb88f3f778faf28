namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Shapes;
	using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
	using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Margins;
	using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Outlining;
	using QuaneniaSoftware.Text;
	using QuaneniaSoftware.Text.Utility;

	/// <summary>
	/// Represents the editor's outlining margin.
	/// </summary>
	[DesignTimeVisible(false)]
	[TemplatePart(Name = "PART_Presenter", Type = typeof(CustomDrawElement))]
	public class EditorOutliningMargin : Control, IEditorViewMargin {

		private CustomDrawElement presenter;
		private Path highlightAdornment;
		private Nullable<TextSnapshotRange> highlightSnapshotRange;
		private DateTime lastMouseLeftButtonDown;
		private IEditorView view;

		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static EditorOutliningMargin() {
			IsTabStopProperty.OverrideMetadata(typeof(EditorOutliningMargin), new FrameworkPropertyMetadata(false));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(EditorOutliningMargin), new FrameworkPropertyMetadata(typeof(EditorOutliningMargin)));
			FocusableProperty.OverrideMetadata(typeof(EditorOutliningMargin), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Initializes a new instance of the <b>EditorOutliningMargin</b> class.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> this margin is overlaying.</param>
		public EditorOutliningMargin(IEditorView view) {
			this.lastMouseLeftButtonDown = DateTime.Now;
			this.view = view;

			// Setup highlight adornment
			this.highlightAdornment = new Path();
			this.highlightAdornment.SnapsToDevicePixels = true;
			this.highlightAdornment.StrokeThickness = 1;
			this.highlightAdornment.Stroke = DispatcherHelper.CreateSolidBrush(Color.FromArgb(128, 215, 221, 232));
			this.highlightAdornment.Fill = DispatcherHelper.CreateSolidBrush(Color.FromArgb(255, 246, 247, 250));
			var highlightAdornmentLayer = this.view.GetAdornmentLayer(QuaneniaSoftware.Windows.Controls.SyntaxEditor.Adornments.AdornmentLayerDefinitions.Highlight);
			if (highlightAdornmentLayer != null) 
				highlightAdornmentLayer.AddAdornment(this.highlightAdornment, new Point(0, 0), this, null);

			// Hook to events
			view.MarginsDestroyed += new RoutedEventHandler(this.OnViewMarginsDestroyed);
			view.TextAreaLayout += new EventHandler<TextViewTextAreaLayoutEventArgs>(this.OnViewTextAreaLayout);
		}
			

		#region IKeyedObject Members

		/// <summary>
		/// Gets the key associated with this object.
		/// </summary>
		/// <value>The key associated with this object.</value>
		string Text.Utility.IKeyedObject.Key {
			get {
				return "QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.CollapsibleRegionMargin";
			}
		}

		#endregion
		
		/// <summary>
		/// Returns the expanded outlining node for the given view line, or <b>null</b> if there is none.
		/// </summary>
		/// <param name="viewLine">An <see cref="QuaneniaSoftware.Windows.Controls.SyntaxEditor.IEditorViewLine" />.</param>
		/// <returns>The expanded outlining node for the given view line, or <b>null</b> if there is none.</returns>
		private IOutliningNode FindStartingNode(IEditorViewLine viewLine) {
			IOutliningManager outliningManager = this.view.SyntaxEditor.Document.OutliningManager;
			if (outliningManager == null) return null;

			IEnumerable<IOutliningNode> startingNodes = outliningManager.GetStartingNodes(new QuaneniaSoftware.Text.TextSnapshotRange(this.view.CurrentSnapshot, viewLine.StartOffset, viewLine.EndOffsetIncludingLineTerminator));
			if (startingNodes == null) return null;

			IOutliningNode node = null;
			foreach (IOutliningNode possibleNode in startingNodes) {
				if ((possibleNode != null) && (!possibleNode.IsCollapsed))
					node = possibleNode;
			}
			if (node != null) return node;

			if (outliningManager.RootNode == null) return null;

			OutliningState state = outliningManager.GetOutliningState(new QuaneniaSoftware.Text.TextSnapshotRange(this.view.CurrentSnapshot, viewLine.StartOffset, viewLine.EndOffsetIncludingLineTerminator));
			if (state == OutliningState.None) return null;

			node = outliningManager.RootNode.FindNodeRecursive(viewLine.StartOffset);
			while ((node != null) && ((node.IsCollapsed) || (node.IsRoot)))
				node = node.ParentNode;

			return node;
		}

		/// <summary>
		/// Gets or sets the current highlight <see cref="TextSnapshotRange"/>.
		/// </summary>
		/// <value>The current highlight <see cref="TextSnapshotRange"/>.</value>
		private Nullable<TextSnapshotRange> HighlightSnapshotRange {
			get {
				return this.highlightSnapshotRange;
			}
			set {
				if (this.highlightSnapshotRange != value) {
					this.highlightSnapshotRange = value;

					if (this.presenter != null) this.presenter.InvalidateVisual();
					this.UpdateHighlightAdornment();
				}
			}
		}

		/// <summary>
        /// Handles the <see cref="CustomDrawElement.CustomDraw" /> event.
		/// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="CustomDrawElementCustomDrawEventArgs" /> that contains the event data.</param>
        private void OnCustomDraw(object sender, CustomDrawElementCustomDrawEventArgs e) {
            this.Draw(e.DrawingContext);
        }

		/// <summary>
		/// Handles the <see cref="IEditorView.MarginsDestroyed"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> that contains the event data.</param>
		private void OnViewMarginsDestroyed(object sender, RoutedEventArgs e) {
			this.view.MarginsDestroyed -= new RoutedEventHandler(this.OnViewMarginsDestroyed);
			this.view.TextAreaLayout -= new EventHandler<TextViewTextAreaLayoutEventArgs>(this.OnViewTextAreaLayout);
		}

		/// <summary>
		/// Handles the <see cref="IEditorView.TextAreaLayout"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="TextViewTextAreaLayoutEventArgs"/> that contains the event data.</param>
		private void OnViewTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs e) {
			if ((this.presenter != null) && (this.Visibility == Visibility.Visible)) {
				if (this.IsMouseOver) {
					IHitTestResult hitResult = view.SyntaxEditor.HitTest(Mouse.GetPosition(this.view.SyntaxEditor));
					this.Refresh(hitResult);
				}
				this.presenter.InvalidateVisual();
			}
			this.UpdateHighlightAdornment();
		}

		/// <summary>
		/// Draws the margin.
		/// </summary>
		/// <param name="context">The <see cref="System.Windows.Media.DrawingContext"/> into which to draw.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private void Draw(DrawingContext context) {
			IOutliningManager outliningManager = this.view.SyntaxEditor.Document.OutliningManager;
			if (outliningManager == null) return;

			Pen pen = new Pen(DispatcherHelper.CreateSolidBrush(Color.FromArgb(255, 165, 165, 165)), 1);
			Pen glyphPen = new Pen(DispatcherHelper.CreateSolidBrush(Color.FromArgb(255, 85, 85, 85)), 1);
			SolidColorBrush backBrush = DispatcherHelper.CreateSolidBrush(Color.FromArgb(255, 226, 226, 226));
			SolidColorBrush highlightBrush = DispatcherHelper.CreateSolidBrush(Color.FromArgb(128, 215, 221, 232));
			
			IEditorViewLineCollection viewLines = this.view.VisibleViewLines;
			foreach (IEditorViewLine viewLine in viewLines) {
				// Check for start
				OutliningState state = outliningManager.GetOutliningState(new QuaneniaSoftware.Text.TextSnapshotRange(this.view.CurrentSnapshot, viewLine.StartOffset, viewLine.EndOffsetIncludingLineTerminator));
				if (state == OutliningState.None) continue;

				bool hasExpandedNodeStart = (state & OutliningState.HasExpandedNodeStart) == OutliningState.HasExpandedNodeStart;
				bool hasCollapsedNode = (state & OutliningState.HasCollapsedNode) == OutliningState.HasCollapsedNode;
				bool hasExpandedNodeEnd = (state & OutliningState.HasExpandedNodeEnd) == OutliningState.HasExpandedNodeEnd;
				bool isTopLevel = (state & OutliningState.IsTopLevel) == OutliningState.IsTopLevel;
				bool isOpen = (state & OutliningState.IsOpen) == OutliningState.IsOpen;
				bool isCurrentHighlighted = false;
				
				Nullable<TextSnapshotRange> currentHighlightInfo = this.HighlightSnapshotRange;
				if (currentHighlightInfo != null) {
					TextRange currentHighlightRange = currentHighlightInfo.Value.TextRange;
					if (currentHighlightRange.OverlapsWith(viewLine.TextRange))
						isCurrentHighlighted = true;
				}

				// Get bounds
				Rect lineBounds = ((ITextView)this.view).TransformFromTextArea(viewLine.Bounds);
				lineBounds = DispatcherHelper.GetTransformToDescendant((Visual)this.view.VisualElement, this.presenter).TransformBounds(lineBounds);
				double actualWidth = this.presenter.RenderSize.Width;
				int diameter = Math.Max(5, (int)Math.Min(actualWidth - 2, lineBounds.Height));
				if (diameter % 2 == 0) diameter--;
				Rect boxBounds = new Rect(1, lineBounds.Y + Math.Floor((lineBounds.Height - diameter) / 2), diameter, diameter);
				if (boxBounds.Y < 0) boxBounds.Y = 0;
				double centerX = boxBounds.X + boxBounds.Width / 2;

				// Draw box and lines
				bool hasBox = hasExpandedNodeStart || hasCollapsedNode;
				if (hasBox) {
					context.DrawRectangle(hasCollapsedNode ? backBrush : null, pen, new Rect(boxBounds.X + 0.5, boxBounds.Y + 0.5, boxBounds.Width - 1, boxBounds.Height - 1));
					if (diameter > 5) {
						context.DrawLine(glyphPen, new Point(boxBounds.X + 2, boxBounds.Y + boxBounds.Height / 2), new Point(boxBounds.Right - 2, boxBounds.Y + boxBounds.Height / 2));
						if (hasCollapsedNode)
							context.DrawLine(glyphPen, new Point(centerX, boxBounds.Y + 2), new Point(centerX, boxBounds.Bottom - 2));
					}

					// Line above the box
					if ((!isTopLevel) && (boxBounds.Top - lineBounds.Top >= 2))
						context.DrawLine(pen, new Point(centerX, lineBounds.Y), new Point(centerX, boxBounds.Y - 1));

					// Line below the box
					if ((hasExpandedNodeEnd || isOpen) && (lineBounds.Bottom - boxBounds.Bottom >= 2))
						context.DrawLine(pen, new Point(centerX, boxBounds.Bottom + 1), new Point(centerX, lineBounds.Bottom));
				}
				else if (!isTopLevel) {
					context.DrawLine(pen, new Point(centerX, lineBounds.Top), new Point(centerX, lineBounds.Bottom));
				}

				// End marker
				if (hasExpandedNodeEnd && (actualWidth >= 3))
					context.DrawLine(pen, new Point(centerX - 0.5, lineBounds.Bottom - 0.5), new Point(actualWidth - 1, lineBounds.Bottom - 0.5));

				// Highlight
				if (isCurrentHighlighted && (lineBounds.Height > 0)) {
					if (hasBox) {
						if (boxBounds.Top - lineBounds.Top >= 2)
							context.DrawRectangle(highlightBrush, null, new Rect(0, lineBounds.Y, actualWidth, boxBounds.Y - 1 - lineBounds.Y));
						if (lineBounds.Bottom - boxBounds.Bottom >= 2)
							context.DrawRectangle(highlightBrush, null, new Rect(0, boxBounds.Bottom + 1, actualWidth, lineBounds.Bottom - (boxBounds.Bottom + 1)));
					}
					else
						context.DrawRectangle(highlightBrush, null, new Rect(0, lineBounds.Y, actualWidth, lineBounds.Height));
				}
			}
		}

		/// <summary>
		/// Updates the highlight adornment.
		/// </summary>
		private void UpdateHighlightAdornment() {
			if (this.HighlightSnapshotRange != null) {
				this.highlightAdornment.Data = SpanGeometryBuilder.CreateTextRangeHeightGeometry(this.view, (ITextRangeProvider)this.HighlightSnapshotRange.Value.TextRange);
			}
			else {
				this.highlightAdornment.Data = null;
			}
		}

		/// <summary>
		/// Updates the highlight adornment based on the specified <see cref="IHitTestResult"/>.
		/// </summary>
		/// <param name="hitResult">An <see cref="IHitTestResult"/>.</param>
		private void Refresh(IHitTestResult hitResult) {
			if (hitResult == null) return;

			IEditorViewLine viewLine = hitResult.ViewLine;
			if (viewLine == null) return;

			if ((this.view != null) && (this.view.SyntaxEditor != null) && (!this.view.SyntaxEditor.IsCollapsibleRegionHighlightingEnabled))
				return;

			IOutliningNode node = this.FindStartingNode(viewLine);
			Nullable<TextSnapshotRange> snapshotRange = null;
			if (node != null) snapshotRange = node.SnapshotRange;
			this.HighlightSnapshotRange = snapshotRange;
		}

		/// <summary>
		/// Builds the visual tree for this element when a new template is applied.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			if (this.presenter != null) {
				this.presenter.CustomDraw -= new EventHandler<CustomDrawElementCustomDrawEventArgs>(this.OnCustomDraw);
			}

			this.presenter = this.GetTemplateChild("PART_Presenter") as CustomDrawElement;
			
			if (this.presenter != null) {
				this.presenter.CustomDraw += new EventHandler<CustomDrawElementCustomDrawEventArgs>(this.OnCustomDraw);
			}
		}

		/// <summary>
		/// Called when the mouse leaves this element.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnMouseLeave(MouseEventArgs e) {
			base.OnMouseLeave(e);

			this.HighlightSnapshotRange = null;
		}

		/// <summary>
		/// Called when the left mouse button has been pressed.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
			base.OnMouseLeftButtonDown(e);
			if (e.Handled) return;
			
			TimeSpan diff = DateTime.Now.Subtract(this.lastMouseLeftButtonDown);
			bool isDblClick = diff.TotalMilliseconds < DispatcherHelper.LongTimeoutMs; 
			
			IOutliningManager outliningManager = this.view.SyntaxEditor.Document.OutliningManager;
			if (outliningManager == null) return;
			
			IHitTestResult hitResult = this.view.SyntaxEditor.HitTest(e.GetPosition(this.view.SyntaxEditor));
			if (hitResult == null) return;

			IEditorViewLine viewLine = hitResult.ViewLine;
			if (viewLine == null) return;

			Rect lineBounds = ((ITextView)this.view).TransformFromTextArea(viewLine.Bounds);
			lineBounds = DispatcherHelper.GetTransformToDescendant((Visual)this.view.VisualElement, this.presenter).TransformBounds(lineBounds);
			double actualWidth = this.presenter.RenderSize.Width;
			int diameter = Math.Max(5, (int)Math.Min(actualWidth - 2, lineBounds.Height));
			if (diameter % 2 == 0) diameter--;
			Rect boxBounds = new Rect(0, lineBounds.Y + Math.Floor((lineBounds.Height - diameter) / 2), diameter, diameter);
			if (boxBounds.Y < 0) boxBounds.Y = 0;

			Point point = e.GetPosition(this.presenter);
			IEnumerable<IOutliningNode> startingNodes = outliningManager.GetStartingNodes(new QuaneniaSoftware.Text.TextSnapshotRange(this.view.CurrentSnapshot, viewLine.StartOffset, viewLine.EndOffsetIncludingLineTerminator));
			
			// Handle +/- click
			if ((boxBounds.Contains(point)) && (startingNodes != null)) {
				bool isToggled = false;
				bool isCollapsing = true;
				TextRange expandedRange = TextRange.Deleted;

				// Expand collapsed nodes
				foreach (IOutliningNode innerNode in startingNodes) {
					if ((innerNode == null) || (!innerNode.IsCollapsed)) continue;

					TextRange nodeRange = innerNode.SnapshotRange.TextRange;
					if ((!expandedRange.IsDeleted) && (expandedRange.Contains(nodeRange))) break;

					expandedRange = nodeRange;
					innerNode.IsCollapsed = false;
					isCollapsing = false;
					isToggled = true;
				}

				// Collapse expanded nodes if nothing was expanded
				if (isCollapsing) {
					foreach (IOutliningNode innerNode in startingNodes) {
						if ((innerNode == null) || (innerNode.IsCollapsed)) continue;

						innerNode.IsCollapsed = true;
						isToggled = true;
					}
				}

				if (isToggled) return;
			}

			this.lastMouseLeftButtonDown = DateTime.Now;
			if (!isDblClick) return;

			IOutliningNode node = this.FindStartingNode(viewLine);
			if (node == null) return;

			node.IsCollapsed = true;
		}

		/// <summary>
		/// Called when the left mouse button has been released.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
			base.OnMouseLeftButtonUp(e);
		}

		/// <summary>
		/// Called before the <see cref="E:Mouse.MouseMove"/> event occurs.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			if (e.Handled) return;

			if (!this.IsMouseOver) return;

			IHitTestResult hitResult = view.SyntaxEditor.HitTest(e.GetPosition(this.view.SyntaxEditor));
			this.Refresh(hitResult);
		}

        #region IEditorViewMargin Members

        /// <summary>
        /// Gets an enumeration of <see cref="Ordering"/> objects that describe relative orderings with other known types of 
        /// view margins.
        /// </summary>
        /// <value>An enumeration of <see cref="Ordering"/> objects that describe relative orderings with other known types of 
        /// view margins.</value>
        /// <remarks>
        /// This property allows relative ordering rules to be established without directly referencing other view margin 
        /// implementations.
        /// </remarks>
        public virtual IEnumerable<Ordering> Orderings {
            get { return null; }
        }

        /// <summary>
        /// Gets the placement of this margin.
        /// </summary>
        /// <value>The <see cref="EditorViewMarginPlacement"/> indicating the placement of this margin.</value>
        public virtual EditorViewMarginPlacement Placement {
            get { return EditorViewMarginPlacement.ScrollableLeft; }
        }

        /// <summary>
        /// Gets the <see cref="FrameworkElement"/> that represents the view of the margin.
        /// </summary>
        /// <value>The <see cref="FrameworkElement"/> that represents the view of the margin.</value>
        public FrameworkElement VisualElement {
            get { return this; }
        }

        #endregion
	}
}
