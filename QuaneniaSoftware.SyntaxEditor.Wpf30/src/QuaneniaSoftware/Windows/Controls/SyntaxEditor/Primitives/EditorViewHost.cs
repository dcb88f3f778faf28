using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives
{
	/// <summary>
	/// A <see cref="FrameworkElement"/> that hosts views within a <see cref="SyntaxEditor"/>.
	/// </summary>
	[DesignTimeVisible(false)]
	public class EditorViewHost: FrameworkElement
	{
		internal const double
			DefaultSplitPercentage   = (double)0.5,
			MinimumWidth             = (double)3,
			MinimumHeightAdjustment  = (double)55;

		private VisualCollection hostedViews;
		private EditorViewSplitter splitterHorizontal;
		private EditorViewSplitter splitterVertical;
		
		/// <summary>
		/// Static constructor.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static EditorViewHost()
		{
			// Not focusable by default
			UIElement.FocusableProperty.OverrideMetadata(typeof(EditorViewHost), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorViewHost"/> class.
		/// </summary>
		public EditorViewHost()
		{
			// Create the splitters
			splitterHorizontal = new EditorViewSplitter();
			splitterHorizontal.Visibility = Visibility.Collapsed;
			splitterHorizontal.DragCompleted += new DragCompletedEventHandler(OnHorizontalSplitterDragCompleted);
			splitterHorizontal.DragDelta += new DragDeltaEventHandler(OnHorizontalSplitterDragDelta);
			this.AddLogicalChild(splitterHorizontal);
			
			splitterVertical = new EditorViewSplitter();
			splitterVertical.Orientation = Orientation.Vertical;
			splitterVertical.Visibility = Visibility.Collapsed;
			splitterVertical.DragCompleted += new DragCompletedEventHandler(OnVerticalSplitterDragCompleted);
			splitterVertical.DragDelta += new DragDeltaEventHandler(OnVerticalSplitterDragDelta);
			this.AddLogicalChild(splitterVertical);

			// Create the hosted views collection
			hostedViews = new VisualCollection(this);
			hostedViews.Add(splitterHorizontal);
			hostedViews.Add(splitterVertical);
		}
		
		/// <summary>
		/// Returns the position of the split for the specified dimension.
		/// </summary>
		/// <returns>The position of the split for the specified dimension.</returns>
		private static double GetSplitPosition(double percentage, double dimension)
		{
			double position;
			position = Math.Ceiling(Math.Max(MinimumWidth, Math.Min(dimension - MinimumHeightAdjustment, dimension * percentage)));
			return position;
		}
		
		/// <summary>
		/// Occurs when the horizontal splitter has completed a drag operation.
		/// </summary>
		private void OnHorizontalSplitterDragCompleted(object sender, DragCompletedEventArgs e)
		{
			if (TemplatedParent is SyntaxEditor editor)
			{
				double position = GetSplitPosition(editor.HorizontalSplitPercentage, this.ActualHeight);
				if (position <= 10)
					editor.HasHorizontalSplit = false;
			}
		}

		/// <summary>
		/// Occurs when the horizontal splitter has been dragged.
		/// </summary>
		private void OnHorizontalSplitterDragDelta(object sender, DragDeltaEventArgs e)
		{
			if (!(TemplatedParent is SyntaxEditor editor)) return;
			double position = GetSplitPosition(editor.HorizontalSplitPercentage, this.ActualHeight);
			editor.HorizontalSplitPercentage = Math.Max(0.0001, Math.Min(1.0, (position + e.VerticalChange) / (this.ActualHeight - this.splitterHorizontal.DesiredSize.Height)));
			this.InvalidateArrange();
		}

		/// <summary>
		/// Occurs when the vertical splitter has completed a drag operation.
		/// </summary>
		private void OnVerticalSplitterDragCompleted(object sender, DragCompletedEventArgs e)
		{
			if (TemplatedParent is SyntaxEditor editor)
			{
				double position = GetSplitPosition(editor.VerticalSplitPercentage, this.ActualWidth);
				if (position <= 10)
					editor.HasVerticalSplit = false;
			}
		}

		/// <summary>
		/// Occurs when the vertical splitter has been dragged.
		/// </summary>
		private void OnVerticalSplitterDragDelta(object sender, DragDeltaEventArgs e)
		{
			if (!(TemplatedParent is SyntaxEditor editor)) return;
			double position = GetSplitPosition(editor.VerticalSplitPercentage, this.ActualWidth);
			editor.VerticalSplitPercentage = Math.Max(0.0001, Math.Min(1.0, (position + e.HorizontalChange) / (this.ActualWidth - this.splitterVertical.DesiredSize.Width)));
			this.InvalidateArrange();
		}
		
		/// <summary>
		/// Starts the splitter drag operation.
		/// </summary>
		internal void StartSplitterDrag(MouseButtonEventArgs e, Orientation orientation)
		{
			this.UpdateLayout();
			
			if (orientation == Orientation.Horizontal)
				this.splitterHorizontal.InvokeMouseLeftButtonDown(e);
			else
				this.splitterVertical.InvokeMouseLeftButtonDown(e);
		}

		/// <summary>
		/// Rebuilds the hosted views.
		/// </summary>
		internal void RebuildViews()
		{
			for (int i = hostedViews.Count - 1; i >= 0; i--)
			{
				if (hostedViews[i] is IEditorView)
					hostedViews.RemoveAt(i);
			}

			if (TemplatedParent is SyntaxEditor editor)
			{
				EditorView viewUpperLeft = editor.GetView(EditorViewPlacement.UpperLeft) as EditorView;
				if (viewUpperLeft != null)
					hostedViews.Add(viewUpperLeft);

				EditorView viewUpper = editor.GetView(EditorViewPlacement.Upper) as EditorView;
				if (viewUpper != null)
					hostedViews.Add(viewUpper);

				EditorView viewLeft = editor.GetView(EditorViewPlacement.Left) as EditorView;
				if (viewLeft != null)
					hostedViews.Add(viewLeft);

				EditorView viewDefault = editor.GetView(EditorViewPlacement.Default) as EditorView;
				if (viewDefault != null)
					hostedViews.Add(viewDefault);
			}
		}

		/// <summary>
		/// Arranges the content of a <see cref="FrameworkElement"/> object.
		/// </summary>
		/// <param name="finalSize">The <see cref="Size"/> that this element should use to arrange its child elements.</param>
		/// <returns>The <see cref="Size"/> that represents the arranged size of the content.</returns>
		protected override Size ArrangeOverride(Size finalSize)
		{			
			if (TemplatedParent is SyntaxEditor editor)
			{
				FrameworkElement viewUpperLeft = editor.GetView(EditorViewPlacement.UpperLeft) as FrameworkElement;
				FrameworkElement viewUpper = editor.GetView(EditorViewPlacement.Upper) as FrameworkElement;
				FrameworkElement viewLeft = editor.GetView(EditorViewPlacement.Left) as FrameworkElement;
				FrameworkElement viewDefault = editor.GetView(EditorViewPlacement.Default) as FrameworkElement;

				bool hasHorizontalSplit = (viewUpper != null);
				bool hasVerticalSplit = (viewLeft != null);
				
				// Update visibility
				if (splitterHorizontal.IsVisible != hasHorizontalSplit)
					splitterHorizontal.Visibility = (hasHorizontalSplit ? Visibility.Visible : Visibility.Collapsed);
				if (splitterVertical.IsVisible != hasVerticalSplit)
					splitterVertical.Visibility = (hasVerticalSplit ? Visibility.Visible : Visibility.Collapsed);

				// Compute split position
				double horizontalSplitPercentage = (editor != null ? editor.HorizontalSplitPercentage : DefaultSplitPercentage);
				double position = GetSplitPosition(horizontalSplitPercentage, finalSize.Height);
				position = Math.Round(position - Math.Round(this.splitterHorizontal.DesiredSize.Height / 2.0));
				double horizontalSplitPosition = position;

				// Compute split position
				double verticalSplitPercentage = (editor != null ? editor.VerticalSplitPercentage : DefaultSplitPercentage);
				position = GetSplitPosition(verticalSplitPercentage, finalSize.Width);
				position = Math.Round(position - Math.Round(this.splitterVertical.DesiredSize.Width / 2.0));
				double verticalSplitPosition = position;

				// If has horizontal and vertical splits
				if (hasHorizontalSplit)
				{
					if (hasVerticalSplit)
					{
						// Size children
						if (viewUpperLeft != null)
							viewUpperLeft.Arrange(new Rect(0, 0, verticalSplitPosition, horizontalSplitPosition));
						if (viewUpper != null)
							viewUpper.Arrange(new Rect(verticalSplitPosition + this.splitterVertical.DesiredSize.Width, 0, Math.Max(0, finalSize.Width - (verticalSplitPosition + this.splitterVertical.DesiredSize.Width)), horizontalSplitPosition));
						if (viewLeft != null)
							viewLeft.Arrange(new Rect(0, horizontalSplitPosition + this.splitterHorizontal.DesiredSize.Height, verticalSplitPosition, Math.Max(0, finalSize.Height - (horizontalSplitPosition + this.splitterHorizontal.DesiredSize.Height))));
						if (viewDefault != null)
							viewDefault.Arrange(new Rect(verticalSplitPosition + this.splitterVertical.DesiredSize.Width, horizontalSplitPosition + this.splitterHorizontal.DesiredSize.Height, Math.Max(0, finalSize.Width - (verticalSplitPosition + this.splitterVertical.DesiredSize.Width)), Math.Max(0, finalSize.Height - (horizontalSplitPosition + this.splitterHorizontal.DesiredSize.Height))));
						
						// Size surrounding splitters
						splitterHorizontal.Arrange(new Rect(0, horizontalSplitPosition, finalSize.Width, this.splitterHorizontal.DesiredSize.Height));
						splitterVertical.Arrange(new Rect(verticalSplitPosition, 0, this.splitterVertical.DesiredSize.Width, finalSize.Height));
					}
					else
					{
						// Size children
						if (viewUpper != null)
							viewUpper.Arrange(new Rect(0, 0, finalSize.Width, horizontalSplitPosition));
						if (viewDefault != null)
							viewDefault.Arrange(new Rect(0, horizontalSplitPosition + this.splitterHorizontal.DesiredSize.Height, finalSize.Width, Math.Max(0, finalSize.Height - (horizontalSplitPosition + this.splitterHorizontal.DesiredSize.Height))));
						
						// Size surrounding splitters
						splitterHorizontal.Arrange(new Rect(0, horizontalSplitPosition, finalSize.Width, this.splitterHorizontal.DesiredSize.Height));
					}
				}
				else if (hasVerticalSplit)
				{
					if (viewLeft != null)
						viewLeft.Arrange(new Rect(0, 0, verticalSplitPosition, finalSize.Height));
					if (viewDefault != null)
						viewDefault.Arrange(new Rect(verticalSplitPosition + this.splitterVertical.DesiredSize.Width, 0, Math.Max(0, finalSize.Width - (verticalSplitPosition + this.splitterVertical.DesiredSize.Width)), finalSize.Height));
					
					// Size surrounding splitters
					splitterVertical.Arrange(new Rect(verticalSplitPosition, 0, this.splitterVertical.DesiredSize.Width, finalSize.Height));
				}
				else 
				{
					if (viewDefault != null)
						viewDefault.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
				}
			}

			return finalSize;
		}
		
		/// <summary>
		/// Overrides <see cref="Visual.GetVisualChild"/>, and returns a child at the specified index from a collection of child elements.
		/// </summary>
		/// <param name="index">The zero-based index of the requested child element in the collection.</param>
		/// <returns>The requested child element. This should not return null; if the provided index is out of range, an exception is thrown.</returns>
		protected override Visual GetVisualChild(int index)
		{
			if (index < 0)
				throw new ArgumentOutOfRangeException("index");
			
			if (index < hostedViews.Count)
				return hostedViews[index];
			
			throw new ArgumentOutOfRangeException("index");
		}
		
		/// <summary>
		/// When overridden in a derived class, implements measurement of a display layout.
		/// </summary>
		/// <param name="availableSize">The available <see cref="Size"/> that was provided by the parent layout.</param>
		/// <returns>The specified size of the derived-class display layout, when overridden in a derived class.</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			Size desiredSize = new Size();

			// Replace infinite width and/or height
			if (double.IsPositiveInfinity(availableSize.Width))
				availableSize.Width = 240;
			if (double.IsPositiveInfinity(availableSize.Height))
				availableSize.Height = 120;

			// Measure splitters
			if (TemplatedParent is SyntaxEditor editor)
			{
				bool hasHorizontalSplit = editor.HasHorizontalSplit;
				bool hasVerticalSplit = editor.HasVerticalSplit;
				
				this.splitterHorizontal.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				this.splitterVertical.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

				FrameworkElement viewUpperLeft = editor.GetView(EditorViewPlacement.UpperLeft) as FrameworkElement;
				FrameworkElement viewUpper = editor.GetView(EditorViewPlacement.Upper) as FrameworkElement;
				FrameworkElement viewLeft = editor.GetView(EditorViewPlacement.Left) as FrameworkElement;
				FrameworkElement viewDefault = editor.GetView(EditorViewPlacement.Default) as FrameworkElement;

				// Adjust available size if needed
				if (hasHorizontalSplit)
				{
					availableSize.Height = Math.Max(0, availableSize.Height - this.splitterHorizontal.DesiredSize.Height);
					desiredSize.Height += this.splitterHorizontal.DesiredSize.Height;
				}

				// Adjust available size if needed
				if (hasVerticalSplit)
				{
					availableSize.Width = Math.Max(0, availableSize.Width - this.splitterVertical.DesiredSize.Width);
					desiredSize.Width += this.splitterVertical.DesiredSize.Width;
				}

				// If a split, half the available space
				if (hasHorizontalSplit)
					availableSize.Height = availableSize.Height / 2.0;
				if (hasVerticalSplit)
					availableSize.Width = availableSize.Width / 2.0;

				// Measure children
				if (viewUpperLeft != null)
					viewUpperLeft.Measure(availableSize);
				if (viewUpper != null)
					viewUpper.Measure(availableSize);
				if (viewLeft != null)
					viewLeft.Measure(availableSize);
				if (viewDefault != null)
					viewDefault.Measure(availableSize);

				desiredSize.Width += Math.Max((viewUpperLeft != null ? viewUpperLeft.DesiredSize.Width : 0), (viewLeft != null ? viewLeft.DesiredSize.Width : 0));
				desiredSize.Width += Math.Max((viewUpper != null ? viewUpper.DesiredSize.Width : 0), (viewDefault != null ? viewDefault.DesiredSize.Width : 0));
				desiredSize.Height += Math.Max((viewUpperLeft != null ? viewUpperLeft.DesiredSize.Height : 0), (viewUpper != null ? viewUpper.DesiredSize.Height : 0));
				desiredSize.Height += Math.Max((viewLeft != null ? viewLeft.DesiredSize.Height : 0), (viewDefault != null ? viewDefault.DesiredSize.Height : 0));
			}
			else
				desiredSize = new Size(0, 0);

			return desiredSize;
		}

		/// <summary>
		/// Gets the number of children in the collection.
		/// </summary>
		/// <returns>The number of children in the collection.</returns>
		protected override int VisualChildrenCount
		{
			get { return hostedViews.Count; }
		}
	}
}
