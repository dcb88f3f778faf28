namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using QuaneniaSoftware.Text.Utility;
	using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Margins;

	/// <summary>
	/// Represents a ruler margin.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	[TemplatePart(Name = @"PART_Presenter", Type = typeof(CustomDrawElement))]
	public class EditorRulerMargin : Control, IEditorViewMargin {

		#region Variables

		private double charWidth;
		private CustomDrawElement presenter;
		private double firstVisibleX;
		private Rect viewArea;

		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Initializes the <see cref="EditorRulerMargin"/> class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static EditorRulerMargin() {
			IsTabStopProperty.OverrideMetadata(typeof(EditorRulerMargin), new FrameworkPropertyMetadata(false));
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EditorRulerMargin), new FrameworkPropertyMetadata(typeof(EditorRulerMargin)));
			FocusableProperty.OverrideMetadata(typeof(EditorRulerMargin), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorRulerMargin"/> class.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> instance that contains the margin.</param>
		public EditorRulerMargin(IEditorView view) {
			this.charWidth = 12d;
			this.viewArea = Rect.Empty;
			
			view.MarginsDestroyed += new RoutedEventHandler(this.OnViewMarginsDestroyed);
			view.TextAreaLayout += new EventHandler<TextViewTextAreaLayoutEventArgs>(this.OnViewTextAreaLayout);
		}

		#endregion

		#region IKeyedObject Interface

		/// <summary>
		/// Gets the key that uniquely identifies the class of objects.
		/// </summary>
		string IKeyedObject.Key {
			get { return @"Ruler"; }
		}

		#endregion

		#region Drawing Methods
		
		/// <summary>
		/// Draws the specified text, flipping the drawing context if the text flow direction is right-to-left.
		/// </summary>
		/// <param name="drawingContext">The <see cref="DrawingContext"/> being drawn to.</param>
		/// <param name="textFlowDirection">The <see cref="FlowDirection"/> of the text.</param>
		/// <param name="formattedText">The <see cref="FormattedText"/> containing the text to draw.</param>
		/// <param name="origin">The origin of the text.</param>
		private static void FlipOffsetAndRenderTransformForRightToLeftFlowDirection(DrawingContext drawingContext, FlowDirection textFlowDirection, FormattedText formattedText, Point origin) {
			ScaleTransform scaleTransform = (textFlowDirection == FlowDirection.RightToLeft) ? new ScaleTransform(-1, 1) : null;
			if (formattedText.FlowDirection == FlowDirection.RightToLeft)
				origin.X = -origin.X;
			
			if (scaleTransform != null)
				drawingContext.PushTransform(scaleTransform);
			drawingContext.DrawText(formattedText, origin);
			if (scaleTransform != null)
				drawingContext.Pop();
		}
		
		/// <summary>
		/// Called when the <see cref="EditorRulerMargin"/> needs to be drawn.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">A <see cref="CustomDrawElementCustomDrawEventArgs"/> that contains event data.</param>
		private void OnCustomDraw(object sender, CustomDrawElementCustomDrawEventArgs e) {
			if (this.viewArea.IsEmpty)
				return;

			// Adjust X for the left of the view area
			double xAdjust = this.viewArea.Left;
			
			// Draw each character range
			int rangeIndex = 0;
			double x = -this.firstVisibleX;
			while (x < this.RenderSize.Width - xAdjust) {
				
				int y = 12;
				
				if (x >= 0) {
					// Display character range value every 10 characters
					if (rangeIndex % 10 == 0) {
						y = 3;

						FormattedText formattedText = new FormattedText(
							rangeIndex.ToString(CultureInfo.CurrentCulture), 
							CultureInfo.CurrentCulture, 
							this.FlowDirection, 
							new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), 
							this.FontSize, 
							this.Foreground
						);
						
						FlipOffsetAndRenderTransformForRightToLeftFlowDirection(e.DrawingContext, this.FlowDirection, formattedText, new Point(x + 2 + xAdjust, 1));
					}
					else if (rangeIndex % 5 == 0)
						y = 8;

					// Draw the line marking start of the character range
					e.DrawingContext.DrawLine(new Pen(this.BorderBrush, 1), new Point(x + 0.5 + xAdjust, y), new Point(x + 0.5 + xAdjust, this.RenderSize.Height));
				}
				
				// Move to next range
				x += this.charWidth;
				rangeIndex++;
			}
		}
		
		#endregion
		
		#region Event Handlers

		/// <summary>
		/// Called when the margins for the <see cref="IEditorView"/> have been destroyed.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">A <see cref="RoutedEventArgs"/> that contains event data.</param>
		private void OnViewMarginsDestroyed(object sender, RoutedEventArgs e) {
			IEditorView view = (IEditorView)sender;
			view.MarginsDestroyed -= new RoutedEventHandler(this.OnViewMarginsDestroyed);
			view.TextAreaLayout -= new EventHandler<TextViewTextAreaLayoutEventArgs>(this.OnViewTextAreaLayout);
		}

		/// <summary>
		/// Called when the text area is laid out.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">A <see cref="TextViewTextAreaLayoutEventArgs"/> that contains event data.</param>
		private void OnViewTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs e) {
			IEditorView view = (IEditorView)sender;
			this.charWidth = view.SyntaxEditor.CharacterWidth;
			this.firstVisibleX = view.FirstVisibleX;
			this.viewArea = view.VisualElement.TransformToDescendant(this).TransformBounds(view.TextAreaViewportBounds);
			
			if ((this.presenter != null) && (this.Visibility == Visibility.Visible))
				this.presenter.InvalidateVisual();
		}

		#endregion
		
		#region Method Overrides

		/// <summary>
		/// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			if (this.presenter != null)
				this.presenter.CustomDraw -= new EventHandler<CustomDrawElementCustomDrawEventArgs>(this.OnCustomDraw);

			this.presenter = this.GetTemplateChild(@"PART_Presenter") as CustomDrawElement;
			if (this.presenter != null)
				this.presenter.CustomDraw += new EventHandler<CustomDrawElementCustomDrawEventArgs>(this.OnCustomDraw);
		}
		
		#endregion

		#region IMargin Interface

		/// <summary>
		/// Gets a collection of <see cref="Ordering"/> objects that define how the margin is to be ordered with respect to other margins.
		/// </summary>
		/// <value>A <see cref="IEnumerable&lt;Ordering&gt;"/> instance.</value>
		public virtual IEnumerable<Ordering> Orderings {
			get { return null; }
		}

		#endregion
		
		#region IEditorViewMargin Interface

		/// <summary>
		/// Gets the placement where the margin will be placed.
		/// </summary>
		/// <value>The placement of the margin within the <see cref="SyntaxEditor"/> control.</value>
		public virtual EditorViewMarginPlacement Placement {
			get { return EditorViewMarginPlacement.ScrollableTop; }
		}
		
		/// <summary>
		/// Gets the <see cref="FrameworkElement"/> providing visual content for the margin.
		/// </summary>
		public FrameworkElement VisualElement {
			get { return this; }
		}

		#endregion
		
	}

}
