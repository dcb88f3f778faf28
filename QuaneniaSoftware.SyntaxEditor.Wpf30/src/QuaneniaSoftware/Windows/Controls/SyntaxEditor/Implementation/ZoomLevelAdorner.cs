using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation {

	/// <summary>
	/// Represents an adorner for a <see cref="SyntaxEditor"/> zoom level indicator.
	/// </summary>
	internal class ZoomLevelAdorner : Adorner {

		private bool storyboardPlaying;
		private ContentPresenter presenter;
		private Storyboard storyboard;

		/////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Initializes a new instance of the <see cref="ZoomLevelAdorner" /> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		private ZoomLevelAdorner(SyntaxEditor editor)
			: base(editor) {

			// Initialize the content presenter
			presenter = new ContentPresenter();
			presenter.RenderTransform = new ScaleTransform();
			presenter.RenderTransformOrigin = new Point(0.5, 0.5);
			AddVisualChild(presenter);

			// Initialize the storyboard
			storyboard = new Storyboard();
			storyboard.AccelerationRatio = 1;
			storyboard.FillBehavior = FillBehavior.HoldEnd;
			storyboard.Completed += new EventHandler(this.OnStoryboardCompleted);

			// Hit testing on the indicator can interfere with other adorners because this adorner fills the entire
			// editor
			this.IsHitTestVisible = false;
		}

		/// <summary>
		/// Shows the zoom level indicator for the specified editor.
		/// </summary>
		/// <param name="editor">The editor.</param>
		/// <param name="animate">Whether the indicator grows or shrinks while fading out.</param>
		internal static void Show(SyntaxEditor editor, bool animate) {
			if (editor.ZoomLevelIndicatorTemplate == null)
				return;

			AdornerLayer layer = AdornerLayer.GetAdornerLayer(editor);
			if (layer == null)
				return;

			// Reuse an existing ZoomLevelAdorner so rapidly changing zoom level doesn't cause overlap
			ZoomLevelAdorner adorner = null;
			int childCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(layer);
			int count = 0;
			while (count < childCount) {
				adorner = System.Windows.Media.VisualTreeHelper.GetChild(layer, count) as ZoomLevelAdorner;
				if (adorner != null)
					break;
				count++;
			}

			if (adorner == null) {
				adorner = new ZoomLevelAdorner(editor);
				layer.Add(adorner);
			}

			adorner.ShowIndicator(editor, animate);
		}

		/// <summary>
		/// Handles the completed event of the storyboard.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="System.EventArgs"/> that contains the event data.</param>
		private void OnStoryboardCompleted(object sender, EventArgs e) {

			// Failing to set this flag to false can get the ZoomLevelAdorner stuck
			storyboardPlaying = false;

			// Clear all ZoomLevelAdorners
			this.Clear();
		}

		/// <summary>
		/// Clears all instances of the adorner.
		/// </summary>
		private void Clear() {
			AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.AdornedElement);
			if (layer == null)
				return;

			int childCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(layer);
			int count = childCount - 1;
			while (count >= 0) {
				ZoomLevelAdorner adorner = System.Windows.Media.VisualTreeHelper.GetChild(layer, count) as ZoomLevelAdorner;
				if (adorner != null)
					layer.Remove(adorner);
				count--;
			}
		}

		/// <summary>
		/// Shows the zoom level indicator for the specified editor.
		/// </summary>
		/// <param name="editor">The editor.</param>
		/// <param name="animate">Whether the indicator grows or shrinks while fading out.</param>
		private void ShowIndicator(SyntaxEditor editor, bool animate) {
			presenter.ContentTemplate = editor.ZoomLevelIndicatorTemplate;
			presenter.Content = Math.Round(editor.ZoomLevel * 100.0) / 100.0;

			if (storyboardPlaying) {
				// Pause the storyboard that is currently playing
				storyboard.Pause(presenter);
			}

			storyboard.Children.Clear();
			Duration duration = new Duration(TimeSpan.FromMilliseconds(1000));

			// When animating, the indicator grows; otherwise it shrinks back to its normal size
			double fromScaleXy = animate ? 1 : 1.5;
			double toScaleXy = animate ? 1.5 : 1;

			// Opacity
			DoubleAnimation da = new DoubleAnimation(1, 0, duration);
			Storyboard.SetTargetProperty(da, new PropertyPath(OpacityProperty));
			storyboard.Children.Add(da);

			// ScaleX
			da = new DoubleAnimation(fromScaleXy, toScaleXy, duration);
			Storyboard.SetTargetProperty(da, new PropertyPath("(0).(1)", new DependencyProperty[] { UIElement.RenderTransformProperty, ScaleTransform.ScaleXProperty }));
			storyboard.Children.Add(da);

			// ScaleY
			da = new DoubleAnimation(fromScaleXy, toScaleXy, duration);
			Storyboard.SetTargetProperty(da, new PropertyPath("(0).(1)", new DependencyProperty[] { UIElement.RenderTransformProperty, ScaleTransform.ScaleYProperty }));
			storyboard.Children.Add(da);

			storyboardPlaying = true;
			storyboard.Begin(presenter, true);
		}

		/// <summary>
		/// When implemented in a derived class, returns class-specific <see cref="T:System.Windows.Media.Visual">Visual</see> child at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the requested child element in the collection.</param>
		/// <returns>
		/// The requested child element. This should not return <see langword="null"/>; if the provided index is out of range, an exception is thrown.
		/// </returns>
		protected override Visual GetVisualChild(int index) {
			return presenter;
		}

		/// <summary>
		/// Arranges the layout of the adorner's children.
		/// </summary>
		/// <param name="finalSize">The size the parent control has reserved for the adorner's children.</param>
		/// <returns>The new size of the adorner.</returns>
		protected override Size ArrangeOverride(Size finalSize) {
			if (presenter != null)
				presenter.Arrange(new Rect(new Point((finalSize.Width - presenter.DesiredSize.Width) / 2, (finalSize.Height - presenter.DesiredSize.Height) / 2), presenter.DesiredSize));

			return finalSize;
		}

		/// <summary>
		/// Invoked to determine the desired size.
		/// </summary>
		/// <param name="constraint">An upper limit <see cref="T:System.Windows.Size">Size</see> that should not be exceeded.</param>
		/// <returns>The <see cref="T:System.Windows.Size">Size</see> that represents the desired size of the element.</returns>
		protected override Size MeasureOverride(Size constraint) {
			if (presenter != null)
				presenter.Measure(constraint);

			return AdornedElement.RenderSize;
		}

		/// <summary>
		/// Gets the number of visual child elements within this element.
		/// </summary>
		protected override int VisualChildrenCount {
			get {
				if (presenter != null)
					return 1;
				else
					return 0;
			}
		}
	}
}
