using System;
using System.Linq;
using System.Windows;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives
{
	/// <summary>
	/// Provides helper functionality for focus, including keyboard focus-navigation.
	/// </summary>
	internal static partial class FocusHelper
	{

		/// <summary>
		/// Calculates the distance between the specified point and the bounds of the specified control.
		/// </summary>
		/// <param name="area">The area for the calculation.</param>
		/// <param name="point">A point.</param>
		/// <param name="control">The control for measurement.</param>
		/// <returns>The distance between the specified point and the bounds of the specified control.</returns>
		private static double calculateDistance(UIElement area, Point point, UIElement control)
		{
			double offsetX = 0;
			double offsetY = 0;

			Rect bounds = control.TransformToVisual(area).TransformBounds(new Rect(0, 0, control.RenderSize.Width, control.RenderSize.Height));
			if (bounds.Contains(point))
				return 0;

			if (point.X < bounds.Left)
				offsetX = bounds.Left - point.X;
			else if (bounds.Right < point.X)
				offsetX = point.X - bounds.Right;

			if (point.Y < bounds.Top)
				offsetY = bounds.Top - point.Y;
			else if (bounds.Bottom < point.Y)
				offsetY = point.Y - bounds.Bottom;

			return Math.Sqrt(Math.Pow(offsetX, 2) + Math.Pow(offsetY, 2));
		}

		/// <summary>
		/// Jumps to the nearest enabled child visual element to the specified point.
		/// </summary>
		/// <param name="area">The area to search.</param>
		/// <param name="point">The point from which to evaluate distance.</param>
		/// <returns>The first child visual element visited in focus-navigation that is enabled.</returns>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="area"/> is <see langword="null"/>.</para>
		/// </exception>
		public static UIElement JumpToNearest(UIElement area, Point point)
		{
			if (area == null)
				throw new ArgumentNullException("area");

			// Iterate through the children and find the nearest
			UIElement last = null;
			double lastDistance = double.MaxValue;
			UIElement current = area;
			UIElement first = (UIElement)VisualTreeHelperExtended.GetNextFocusable(current, area);
			while (first != null)
			{
				double distance = calculateDistance(area, point, first);
				if (distance < lastDistance)
				{
					lastDistance = distance;
					last = first;
				}

				first = (UIElement)VisualTreeHelperExtended.GetNextFocusable(first, area);
			}

			first = (UIElement)VisualTreeHelperExtended.GetPreviousFocusable(current, area);
			while (first != null)
			{
				double distance = calculateDistance(area, point, first);
				if (distance < lastDistance)
				{
					lastDistance = distance;
					last = first;
				}

				first = (UIElement)VisualTreeHelperExtended.GetPreviousFocusable(first, area);
			}

			return last;
		}

	}

}
