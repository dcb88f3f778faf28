namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	/// <summary>
	/// A base control that renders line numbers.
	/// </summary>
	[TemplatePart(Name = ElementPresenter, Type = typeof(CustomDrawElement))]
	public abstract class TextLineNumberMarginBase : Control {

		private const string ElementPresenter = "PART_Presenter";

		private CustomDrawElement presenter;
		private ITextView view;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextLineNumberMarginBase"/> class.
		/// </summary>
		/// <param name="view">The control that owns the margin.</param>
		protected TextLineNumberMarginBase(ITextView view) {
			this.view = view;
			view.MarginsDestroyed += new RoutedEventHandler(this.OnViewMarginsDestroyed);
			view.TextAreaLayout += new EventHandler<TextViewTextAreaLayoutEventArgs>(this.OnViewTextAreaLayout);
		}

		/// <summary>
		/// Occurs when text is drawn on the <see cref="ITextView"/> control's text surface.
		/// </summary>
		/// <param name="sender">Object that sent the event.</param>
		/// <param name="e"><see cref="CustomDrawEventArgs"/> that contains the event data.</param>
		private void OnCustomDraw(object sender, CustomDrawElementCustomDrawEventArgs e) {
			DrawingContext drawingContext = e.DrawingContext;
			this.Draw(drawingContext);
		}

		/// <summary>
		/// Occurs when margins are destroyed.
		/// </summary>
		/// <param name="sender">Object that sent the event.</param>
		/// <param name="e"><see cref="RoutedEventArgs"/> that contains the event data.</param>
		private void OnViewMarginsDestroyed(object sender, RoutedEventArgs e) {
			this.view.MarginsDestroyed -= new RoutedEventHandler(this.OnViewMarginsDestroyed);
			this.view.TextAreaLayout -= new EventHandler<TextViewTextAreaLayoutEventArgs>(this.OnViewTextAreaLayout);
		}

		/// <summary>
		/// Occurs when the <see cref="ITextViewLineCollection"/> is layed out.
		/// </summary>
		/// <param name="sender">Object that sent the event.</param>
		/// <param name="e"><see cref="TextViewTextAreaLayoutEventArgs"/> that contains the event data.</param>
		private void OnViewTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs e) {
			#region Recompute MinWidth

			if (this.presenter != null) {
				if (this.Visibility != Visibility.Visible) return;

				int lineCount = this.view.CurrentSnapshot.Lines.Count;
				int minLineNumberWidth = lineCount.ToString(CultureInfo.CurrentCulture).Length;

				// Create a Typeface to use
				Typeface typeface = new Typeface(
					this.FontFamily,
					this.FontStyle,
					this.FontWeight,
					this.FontStretch
				);

				// Create a FormattedText
				double fontSize = this.FontSize;
				FormattedText formattedText = new FormattedText(
					new string('0', minLineNumberWidth),
					CultureInfo.CurrentCulture,
					FlowDirection.LeftToRight,
					typeface,
					fontSize,
					this.Foreground
				);

				double newMinWidth = Math.Ceiling(formattedText.WidthIncludingTrailingWhitespace);
				if (this.presenter.MinWidth != newMinWidth)
					this.presenter.MinWidth = newMinWidth;
				this.presenter.InvalidateVisual();
			}

			#endregion
		}

		/// <summary>
		/// Renders line numbers.
		/// </summary>
		/// <param name="drawingContext">The drawing context.</param>
		private void Draw(DrawingContext drawingContext) {
			// Create a Typeface to use
			Typeface typeface = new Typeface(
				this.FontFamily,
				this.FontStyle,
				this.FontWeight,
				this.FontStretch
			);

			double fontSize = this.FontSize;

			ITextViewLineCollection visibleViewLines = this.view.VisibleViewLines;
			foreach (ITextViewLine viewLine in visibleViewLines) {
				if (viewLine.WordWrapIndex == 0) {

					// Transform to presenter's visual
					Rect viewLineBounds = this.view.TransformFromTextArea(viewLine.Bounds);
					viewLineBounds = DispatcherHelper.GetTransformToDescendant(this.view.VisualElement, this.presenter).TransformBounds(viewLineBounds);

					int lineNumber = this.view.OffsetToPosition(viewLine.TextRange.StartOffset).Line + 1;
					string lineNumberString = lineNumber.ToString(CultureInfo.CurrentCulture);
					FormattedText formattedText = new FormattedText(
						lineNumberString,
						CultureInfo.CurrentCulture,
						FlowDirection.LeftToRight,
						typeface,
						fontSize,
						this.Foreground
					);

					double renderX = this.presenter.RenderSize.Width - formattedText.WidthIncludingTrailingWhitespace;
					double renderY = viewLineBounds.Top + viewLine.Baseline - formattedText.Baseline;

					drawingContext.DrawText(formattedText, new Point(renderX, renderY));
				}
			}
		}

		#region Overrides

		/// <summary>
		/// When overridden in a derived class, is invoked whenever the application code or internal processes (such as a rebuilding layout pass) call <see cref="System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			if (this.presenter != null) this.presenter.CustomDraw -= new EventHandler<CustomDrawElementCustomDrawEventArgs>(this.OnCustomDraw);
			this.presenter = this.GetTemplateChild(ElementPresenter) as CustomDrawElement;
			if (this.presenter != null) this.presenter.CustomDraw += new EventHandler<CustomDrawElementCustomDrawEventArgs>(this.OnCustomDraw);
		}

		#endregion

		/// <summary>
		/// Gets the <see cref="ITextView"/> that owns the margin.
		/// </summary>
		/// <value>The association <see cref="ITextView"/> or <c>null</c> if there isn't one.</value>
		protected ITextView View {
			get { return this.view; }
		}

		/// <summary>
		/// Gets the <see cref="FrameworkElement"/> that represents the glyph margin's visual appearance.
		/// </summary>
		/// <value>The <see cref="FrameworkElement"/> that represents the glyph margin's visual appearance.</value>
		public FrameworkElement VisualElement {
			get { return this; }
		}
	}
}
