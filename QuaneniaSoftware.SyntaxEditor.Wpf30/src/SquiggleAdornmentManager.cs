using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Adornments;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Highlighting;

/// <summary>
/// Draws wavy underlines beneath ranges marked by squiggle tags.
/// </summary>
internal class SquiggleAdornmentManager : DecorationAdornmentManagerBase<ITextView, ISquiggleTag> {

	private SquiggleAdornmentManager(ITextView view) : base(view, AdornmentLayerDefinitions.Squiggle, false) {
	}

	private static Path CreatePath(double width, IClassificationType classificationType) {
		double[] offsets = new double[] { 1.5, 0.5, 1.5, 2.5 };
		PathFigure figure = new PathFigure();
		figure.StartPoint = new Point(0, offsets[0]);
		for (double x = 1; x < width; x++) {
			LineSegment segment = new LineSegment();
			segment.Point = new Point(x + 0.5, offsets[(int)x % offsets.Length]);
			figure.Segments.Add(segment);
		}

		PathGeometry geometry = new PathGeometry();
		geometry.Figures.Add(figure);

		Path path = new Path();
		path.StrokeStartLineCap = PenLineCap.Flat;
		path.StrokeEndLineCap = PenLineCap.Flat;
		path.StrokeThickness = 0.5;
		path.Data = geometry;

		if (classificationType != null) {
			IHighlightingStyle style = AmbientHighlightingStyleRegistry.Instance[classificationType];
			if (style != null)
				path.Stroke = style.Foreground;
		}
		if (path.Stroke == null)
			path.Stroke = DispatcherHelper.CreateSolidBrush(Colors.Red);

		return path;
	}

	/// <summary>
	/// Adds an adornment for the specified tag range.
	/// </summary>
	/// <param name="viewLine">The view line.</param>
	/// <param name="tagRange">The tag range.</param>
	/// <param name="bounds">The text bounds.</param>
	protected override void AddAdornment(ITextViewLine viewLine, TagSnapshotRange<ISquiggleTag> tagRange, TextBounds bounds) {
		UIElement element = CreatePath(bounds.Width, tagRange.Tag.ClassificationType);
		Point location = new Point(Math.Round(bounds.Left), bounds.Bottom - 3);
		this.AdornmentLayer.AddAdornment(element, location, viewLine, tagRange.SnapshotRange, TextRangeTrackingModes.ExpandBothEdges, null);
	}

	/// <summary>
	/// Creates a manager for the specified view.
	/// </summary>
	/// <param name="view">The text view.</param>
	/// <returns>The new <see cref="SquiggleAdornmentManager"/>.</returns>
	public static SquiggleAdornmentManager Create(ITextView view) {
		return new SquiggleAdornmentManager(view);
	}
}
