/*
 * Supplies an inline text object that draws one geometry repeated Length times in a row, filled
 * with the run's foreground brush. The text formatter calls Format to size the object and Draw to
 * paint it. Each copy takes up the geometry's bounds width plus one unit. The line height comes
 * from the run's font rather than from the geometry.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

#pragma warning disable 1591

namespace FrameworkElementPresenter_UsingTextFlow {
	internal sealed class ShapeObject : TextEmbeddedObject {

		// Fields
		private static readonly CharacterBufferReference characterBufferReference = new CharacterBufferReference(string.Empty, 0);
		/// <summary>
		/// Painted once for each unit of Length, at the run's origin.
		/// </summary>
		private readonly Geometry geometry;
		private readonly int length;
		private readonly TextRunProperties properties;
		private readonly double renderHeight;

		// Constructors
		public ShapeObject(int formatLength, Geometry geometry, TextRunProperties properties) {
			this.length = formatLength;
			this.geometry = geometry;
			this.properties = properties;
			// The height is measured from a one-character string in the run's typeface and size,
			// so the object matches the height of the surrounding text.
			FormattedText formattedText = new FormattedText("▹", this.Properties.CultureInfo, FlowDirection.LeftToRight, this.Properties.Typeface, this.Properties.FontRenderingEmSize, this.Properties.ForegroundBrush);
			this.renderHeight = formattedText.Height;
		}

		// Overridden properties
		public override LineBreakCondition BreakAfter {
			get { return LineBreakCondition.BreakPossible; }
		}

		public override LineBreakCondition BreakBefore {
			get { return LineBreakCondition.BreakPossible; }
		}

		public override CharacterBufferReference CharacterBufferReference {
			get { return characterBufferReference; }
		}

		public override bool HasFixedSize {
			get { return true; }
		}

		public override int Length {
			get { return this.length; }
		}

		public override TextRunProperties Properties {
			get { return this.properties; }
		}

		// Private methods
		private Size GetVisualSize() {
			// Each copy's cell is the geometry bounds widened by one unit, which leaves a gap
			// between adjacent copies.
			Size size = this.geometry.Bounds.Size;
			size.Width += 1.0;
			return size;
		}

		// Overridden methods
		public override Rect ComputeBoundingBox(bool rightToLeft, bool sideways) {
			double width;
			double height;
			Size visualSize = this.GetVisualSize();
			// When sideways, the axes swap, so the copies stack along the height instead of the
			// width.
			if (sideways) {
				width = visualSize.Height;
				height = visualSize.Width * this.Length;
			} else {
				width = visualSize.Width * this.Length;
				height = visualSize.Height;
			}
			// The box starts at -height, so it lies above the origin's y.
			return new Rect(0.0, -height, width, height);
		}

		public override void Draw(DrawingContext drawingContext, Point origin, bool rightToLeft, bool sideways) {
			Size visualSize = this.GetVisualSize();
			// Moves to the origin and raises the drawing by half the geometry height; the outer
			// finally pops this transform.
			drawingContext.PushTransform(new TranslateTransform(origin.X, origin.Y - (visualSize.Height / 2.0)));

			try {
				for (int i = 0; i < this.Length; ++i) {
					if (i != 0) {
						// Shifts copy i by i cells; with bounds width 8, copy 2 is drawn 18 to the
						// right.
						drawingContext.PushTransform(new TranslateTransform(visualSize.Width * i, 0));
					}

					try {
						drawingContext.DrawGeometry(this.Properties.ForegroundBrush, null, this.geometry);
					} finally {
						// Only copies after the first pushed their own transform, so only they pop
						// one here.
						if (i != 0) {
							drawingContext.Pop();
						}
					}
				}
			} finally {
				drawingContext.Pop();
			}
		}

		public override TextEmbeddedObjectMetrics Format(double remainingParagraphWidth) {
			// The width is the cell width times Length; with bounds width 8 and Length 3 that is
			// 27. The baseline sits at half the measured text height.
			return new TextEmbeddedObjectMetrics(this.GetVisualSize().Width * this.length, this.renderHeight, this.renderHeight / 2.0);
		}
	}
}
