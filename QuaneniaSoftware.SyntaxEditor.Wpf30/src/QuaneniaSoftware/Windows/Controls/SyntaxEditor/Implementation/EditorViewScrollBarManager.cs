using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using QuaneniaSoftware.Text;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation {
	/// <summary>
	/// Represents a manager for the horizontal and vertical scroll bars a <see cref="IEditorView"/> interacts with.
	/// </summary>
	internal class EditorViewScrollBarManager {

		// Added to handle scrollbar acceleration
		private System.Windows.Threading.DispatcherTimer acceleratedScrollingTimer;
		private ScrollBar horizontalScrollBar;
		private int horizontalScrollBarLargeStep;
		private bool isSettingValues;
		private ScrollBar verticalScrollBar;
		private IEditorView view;

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="EditorViewScrollBarManager"/> class.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> that owns this instance.</param>
		public EditorViewScrollBarManager(IEditorView view) {
			this.view = view;
		}
		#endregion

		#region GetHorizontalScrollBar
		/// <summary>
		/// Gets the horizontal <see cref="ScrollBar"/> instance, creating it if necessary.
		/// </summary>
		/// <returns>The horizontal <see cref="ScrollBar"/> instance.</returns>
		internal ScrollBar GetHorizontalScrollBar() {
			if (this.horizontalScrollBar == null) {
				this.horizontalScrollBar = new ScrollBar {
					Orientation = Orientation.Horizontal,
					SmallChange = 1,
				};
				this.horizontalScrollBar.Height = 17;
				this.horizontalScrollBar.PreviewMouseLeftButtonDown += ScrollBar_PreviewMouseLeftButtonDown;
				this.horizontalScrollBar.PreviewMouseLeftButtonUp += ScrollBar_PreviewMouseLeftButtonUp;   // handles scroll restore when use mouse to drag the scroll bar

				// Handle the given scroll event type
				this.horizontalScrollBar.Scroll += InternalHorizontalScrollBar_Scroll;
			}

			return this.horizontalScrollBar;
		}
		#endregion

		#region GetVerticalScrollBar
		/// <summary>
		/// Gets the vertical <see cref="ScrollBar"/> instance, creating it if necessary.
		/// </summary>
		/// <returns>The vertical <see cref="ScrollBar"/> instance.</returns>
		internal ScrollBar GetVerticalScrollBar() {
			if (this.verticalScrollBar == null) {
				this.verticalScrollBar = new ScrollBar {
					Orientation = Orientation.Vertical,
					SmallChange = 1,
				};
				this.verticalScrollBar.Width = 17;
				this.verticalScrollBar.PreviewMouseLeftButtonDown += ScrollBar_PreviewMouseLeftButtonDown;
				this.verticalScrollBar.PreviewMouseLeftButtonUp += ScrollBar_PreviewMouseLeftButtonUp;     // handles scroll restore when use mouse to drag the scroll bar

				// Handle the given scroll event type
				this.verticalScrollBar.Scroll += InternalVerticalScrollBar_Scroll;
			}

			return this.verticalScrollBar;
		}
		#endregion
		
		#region UpdateScrollBarLayout
		/// <summary>
		/// Updates the enabled state and visibility of the horizontal scroll bar.
		/// </summary>
		internal void UpdateScrollBarLayout() {
			// Update visibility of horizontal scroll bar
			if (!this.view.SyntaxEditor.IsWordWrapEnabled) {
				this.horizontalScrollBar.IsEnabled = true;
				UIElement parent = this.horizontalScrollBar.Parent as UIElement;
				if (parent != null)
					parent.Visibility = Visibility.Visible;
			}
			else {
				this.horizontalScrollBar.Value = 0;
				this.horizontalScrollBar.IsEnabled = (this.view.SyntaxEditor.ScrollBarTrayLeftTemplate == null) && (this.view.SyntaxEditor.ScrollBarTrayRightTemplate == null);
				UIElement parent = this.horizontalScrollBar.Parent as UIElement;
				if (parent != null)
					parent.Visibility = (this.horizontalScrollBar.IsEnabled ? Visibility.Collapsed : Visibility.Visible);
			}
		}
		#endregion

		#region HandleMouseLeftButton
		/// <summary>
		/// Handles the PreviewMouseLeftButtonDown event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
		private void ScrollBar_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			RestoreScrollBarState();
		}

		/// <summary>
		/// Handles the PreviewMouseLeftButtonUp event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
		private void ScrollBar_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			RestoreScrollBarState();
		}
		#endregion

		#region HandleHorizontalScrollBarScrollEvent
		/// <summary>
		/// Handles the Scroll event on the horizontal scroll bar.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ScrollEventArgs"/> instance containing the event data.</param>
		private void InternalHorizontalScrollBar_Scroll(object sender, ScrollEventArgs e) {
			if (this.isSettingValues)
				return;

			// Update if changed
			if (this.view.FirstVisibleX != (int)e.NewValue)
				this.view.FirstVisibleX = (int)e.NewValue;

			this.HandleAcceleratedScrolling(this.horizontalScrollBar, e);
		}
		#endregion

		#region HandleVerticalScrollBarScrollEvent
		/// <summary>
		/// Handles the Scroll event on the vertical scroll bar.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ScrollEventArgs"/> instance containing the event data.</param>
		private void InternalVerticalScrollBar_Scroll(object sender, ScrollEventArgs e) {
			if (isSettingValues)
				return;

			switch (e.ScrollEventType) {
				case ScrollEventType.SmallIncrement:
					this.view.Scroller.ScrollVerticallyByLine((int)this.verticalScrollBar.SmallChange);
					break;
				case ScrollEventType.LargeIncrement:
					this.view.Scroller.ScrollVerticallyByLine(this.view.VisibleViewLines.FullyVisibleCount - 1);
					break;
				case ScrollEventType.LargeDecrement:
					this.view.Scroller.ScrollVerticallyByLine(-(this.view.VisibleViewLines.FullyVisibleCount - 1));
					break;
				case ScrollEventType.SmallDecrement:
					this.view.Scroller.ScrollVerticallyByLine((int)-this.verticalScrollBar.SmallChange);
					break;
				default:
					TextPosition newFirstVisiblePosition = this.GetLineStartPositionByOffset((int)e.NewValue);
					if (this.view.FirstVisiblePosition != newFirstVisiblePosition)
						this.view.FirstVisiblePosition = newFirstVisiblePosition;
					break;
			}

			this.HandleAcceleratedScrolling(verticalScrollBar, e);
		}
		#endregion

		#region GetOffsetFromLineStartPosition
		/// <summary>
		/// Gets the vertical scroll value for the given position.
		/// </summary>
		/// <param name="position">The position.</param>
		/// <returns>The document offset when word wrap is enabled; otherwise, the line index.</returns>
		private int GetOffsetFromLineStartPosition(TextPosition position) {
			if (this.view.SyntaxEditor.IsWordWrapEnabled) {
				return this.view.PositionToOffset(position);
			}

			return position.Line;
		}
		#endregion

		#region HandleAcceleratedScrolling

		/// <summary>
		/// Starts accelerating the small change of a scroll bar while one of its arrows is held down.
		/// </summary>
		/// <param name="scrollBar">The scroll bar that was scrolled.</param>
		/// <param name="e">The <see cref="ScrollEventArgs"/> instance containing the event data.</param>
		private void HandleAcceleratedScrolling(ScrollBar scrollBar, ScrollEventArgs e) {
			// Only small steps are accelerated
			if (e.ScrollEventType != ScrollEventType.SmallDecrement && e.ScrollEventType != ScrollEventType.SmallIncrement)
				return;

			if (this.acceleratedScrollingTimer != null)
				return;

			// Only accelerate while the mouse button is held down
			if (Mouse.LeftButton != MouseButtonState.Pressed)
				return;

			// Setup acceleration scrolling
			this.acceleratedScrollingTimer = new System.Windows.Threading.DispatcherTimer();
			if (this.view.SyntaxEditor != null
				&& this.view.SyntaxEditor.ScrollBarAccelerationMaximum > 1
				&& this.view.SyntaxEditor.ScrollBarAccelerationInterval > TimeSpan.FromMilliseconds(250)) {

				int horizontalScrollBarOriginalLargeStep = this.horizontalScrollBarLargeStep;
				int originalLargeStep = (scrollBar.Orientation == Orientation.Horizontal ? horizontalScrollBarOriginalLargeStep : 1);
				int largeStepMax = originalLargeStep * this.view.SyntaxEditor.ScrollBarAccelerationMaximum;

				// On each tick, grow the small change by the original step until the maximum is reached
				this.acceleratedScrollingTimer.Interval = ((this.view.SyntaxEditor.ScrollBarAccelerationInterval > TimeSpan.FromSeconds(10)) ? TimeSpan.FromSeconds(10) : this.view.SyntaxEditor.ScrollBarAccelerationInterval);
				this.acceleratedScrollingTimer.Tick += (sender2, e2) => {
					if (scrollBar.SmallChange == (largeStepMax - originalLargeStep)) {
						scrollBar.SmallChange = largeStepMax;
						this.acceleratedScrollingTimer.Stop();
					}
					else if (scrollBar.SmallChange < largeStepMax)
						scrollBar.SmallChange += originalLargeStep;
					else
						scrollBar.SmallChange = 2 * originalLargeStep;
				};
				this.acceleratedScrollingTimer.Start();
			}
		}

		/// <summary>
		/// Restores the scroll bars to their original small changes and stops any acceleration.
		/// </summary>
		private void RestoreScrollBarState() {
			if (this.acceleratedScrollingTimer == null)
				return;

			this.horizontalScrollBar.SmallChange = this.horizontalScrollBarLargeStep;
			this.verticalScrollBar.SmallChange = 1;

			if (this.acceleratedScrollingTimer.IsEnabled) {
				acceleratedScrollingTimer.Stop();
			}
			this.acceleratedScrollingTimer = null;
		}
		#endregion

		#region HorizontalScrollSetValues
		/// <summary>
		/// Sets the maximum, smallchange and largechange properties of the horizontal scroll bar.
		/// </summary>
		/// <param name="maximum">The maximum.</param>
		/// <param name="smallChange">The smallchange.</param>
		/// <param name="largeChange">The largechange.</param>
		private void HorizontalScrollSetValues(int maximum, int smallChange, int largeChange) {
			this.horizontalScrollBarLargeStep = smallChange;
			this.horizontalScrollBar.Maximum = maximum;
			this.horizontalScrollBar.SmallChange = smallChange;
			this.horizontalScrollBar.LargeChange = largeChange;
			this.horizontalScrollBar.ViewportSize = largeChange;
		}
		#endregion

		#region UpdateScrollRanges
		/// <summary>
		/// Updates the ranges of the scroll bars.
		/// </summary>
		/// <param name="updateHorizontal">Whether to update the horizontal scroll bar.</param>
		/// <param name="updateVertical">Whether to update the vertical scroll bar.</param>
		internal void UpdateScrollRanges(bool updateHorizontal, bool updateVertical) {
			Rect ownerBounds = ((ITextView)this.view).TransformToTextArea(this.view.TextAreaViewportBounds);

			if (updateHorizontal) {
				// Calculate maximum horizontal value based owns owner bounds and the width of the lines of displayed text
				if (this.view.SyntaxEditor.IsWordWrapEnabled) {
					// Set horizontal scroll bar values to inactive state
					this.HorizontalScrollSetValues(0, 0, 0);
				}
				else {
					double maximumVisibleWidth = this.view.VisibleViewLines.GetMaximumWidth();
					int maximumHorizontalValue = (int)Math.Max(this.horizontalScrollBar.Value, Math.Max(100.0, Math.Ceiling(maximumVisibleWidth - (ownerBounds.Width * 0.85d))));

					// Update horizontal values
					int horizontalLargeChange = Math.Max(1, (int)Math.Min(this.view.SyntaxEditor.CharacterWidth, Math.Max(3, ownerBounds.Width) / 5.0));
					int horizontalSmallChange = Math.Max(3, (int)(ownerBounds.Width - (this.view.SyntaxEditor.CharacterWidth * 2)));
					this.HorizontalScrollSetValues(maximumHorizontalValue, horizontalLargeChange, horizontalSmallChange);
				}
			}

			if (updateVertical) {
				int maximum;
				int size;
				if (this.view.SyntaxEditor.IsWordWrapEnabled) {
					maximum = this.view.CurrentSnapshot.Length;
					size = Math.Min(maximum, (int)(ownerBounds.Width * ownerBounds.Height / 300.0));
				}
				else {
					int fullyVisibleCount = this.view.VisibleViewLines.FullyVisibleCount;
					int lineCount = this.view.CurrentSnapshot.Lines.Count;
					maximum = Math.Max(0, lineCount - (this.view.SyntaxEditor.CanScrollPastDocumentEnd ? 1 : fullyVisibleCount));
					size = Math.Max(3, fullyVisibleCount - 1);
				}
				this.VerticalScrollSetValues(maximum, size);
			}
		}
		#endregion

		#region VerticalScrollSetValues
		/// <summary>
		/// Sets the maximum and viewport size of the vertical scroll bar.
		/// </summary>
		/// <param name="maximum">The maximum.</param>
		/// <param name="size">The viewport size.</param>
		private void VerticalScrollSetValues(int maximum, int size) {
			this.verticalScrollBar.Maximum = maximum;
			this.verticalScrollBar.ViewportSize = size;
		}
		#endregion

		#region GetLineStartPositionByOffset
		/// <summary>
		/// Gets the start position of the view line at the given vertical scroll value.
		/// </summary>
		/// <param name="value">A document offset when word wrap is enabled; otherwise, a line index.</param>
		/// <returns>The start position of the view line.</returns>
		private TextPosition GetLineStartPositionByOffset(int value) {
			if (this.view.SyntaxEditor.IsWordWrapEnabled) {
				return this.view.GetViewLine(value).StartPosition;
			}

			return this.view.GetViewLine(new TextPosition(value, 0)).StartPosition;
		}
		#endregion

		#region SetHorizontalScrollValue
		/// <summary>
		/// Sets the value of the horizontal scroll bar while ignoring its events.
		/// </summary>
		/// <param name="value">The new position of the scroll bar.</param>
		internal void SetHorizontalScrollValue(int value) {
			this.isSettingValues = true;
			this.horizontalScrollBar.Value = value;
			this.isSettingValues = false;
		}
		#endregion
		
		#region SyncVerticalScrollToPosition
		/// <summary>
		/// Updates the vertical scroll bar to reflect the given position while ignoring its events.
		/// </summary>
		/// <param name="position">The position.</param>
		internal void SyncVerticalScrollToPosition(TextPosition position) {
			this.isSettingValues = true;

			int linesAtEnd = (this.view.SyntaxEditor.CanScrollPastDocumentEnd ? 1 : this.view.VisibleViewLines.FullyVisibleCount);
			int value = this.GetOffsetFromLineStartPosition(position);
			if (!this.view.SyntaxEditor.IsWordWrapEnabled)
				value = Math.Max(0, Math.Min(value, this.view.CurrentSnapshot.Lines.Count - linesAtEnd));
			else
				value = Math.Max(0, Math.Min(value, this.view.CurrentSnapshot.Length));

			if (this.verticalScrollBar.Value != value)
				this.verticalScrollBar.Value = value;

			TextPosition firstVisiblePosition = this.GetLineStartPositionByOffset((int)this.verticalScrollBar.Value);
			if (this.view.FirstVisiblePosition != firstVisiblePosition)
				this.view.FirstVisiblePosition = firstVisiblePosition;

			this.isSettingValues = false;
		}
		#endregion

	}

}
