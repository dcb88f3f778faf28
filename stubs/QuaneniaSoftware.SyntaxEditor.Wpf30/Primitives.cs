// Stand-in for primitives of the syntax editor core (QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives,
// .Printing, and internal text-formatting runs): the element that lets its owner draw, the find/replace view, the
// printer view line contract and the run that holds the room of an intra-text spacer.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {

	/// <summary>Event data of <see cref="CustomDrawElement.CustomDraw"/>.</summary>
	public class CustomDrawElementCustomDrawEventArgs : EventArgs {

		public CustomDrawElementCustomDrawEventArgs(DrawingContext drawingContext) {
			DrawingContext = drawingContext;
		}

		public DrawingContext DrawingContext { get; private set; }
	}

	/// <summary>An element whose drawing is done by the handlers of <see cref="CustomDraw"/>.</summary>
	public class CustomDrawElement : FrameworkElement {

		public event EventHandler<CustomDrawElementCustomDrawEventArgs> CustomDraw;

		protected override void OnRender(DrawingContext drawingContext) {
			base.OnRender(drawingContext);
			EventHandler<CustomDrawElementCustomDrawEventArgs> handler = CustomDraw;
			if (handler != null)
				handler(this, new CustomDrawElementCustomDrawEventArgs(drawingContext));
		}
	}

	/// <summary>Whether the find view also replaces.</summary>
	public enum EditorSearchMode {
		Standard,
		Replace,
		/// <summary>The same as <see cref="Standard"/>.</summary>
		Find = Standard,
		/// <summary>The same as <see cref="Replace"/>.</summary>
		FindReplace = Replace,
	}

	/// <summary>
	/// The find and replace view of an editor. Its template (theme XAML) is not in the suite, so it shows nothing; the
	/// editor and mode it is bound to are kept, and its options search the editor's active view.
	/// </summary>
	public class EditorSearchView : Control {

		public static readonly DependencyProperty SyntaxEditorProperty = DependencyProperty.Register("SyntaxEditor", typeof(SyntaxEditor), typeof(EditorSearchView), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(EditorSearchMode), typeof(EditorSearchView), new FrameworkPropertyMetadata(EditorSearchMode.Standard));

		private readonly EditorSearchOptions searchOptions = new EditorSearchOptions();

		static EditorSearchView() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(EditorSearchView), new FrameworkPropertyMetadata(typeof(EditorSearchView)));
		}

		public SyntaxEditor SyntaxEditor {
			get { return (SyntaxEditor)GetValue(SyntaxEditorProperty); }
			set { SetValue(SyntaxEditorProperty, value); }
		}

		public EditorSearchMode Mode {
			get { return (EditorSearchMode)GetValue(ModeProperty); }
			set { SetValue(ModeProperty, value); }
		}

		public EditorSearchOptions SearchOptions {
			get { return searchOptions; }
		}
	}
}

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Printing {

	/// <summary>A line of a printed page.</summary>
	public interface IPrinterViewLine : ITextViewLine {
		IPrinterView View { get; }
	}
}

/// <summary>A run that takes the room (size and baseline) of an intra-text spacer in a formatted line.</summary>
internal sealed class SpacerTextRun : TextEmbeddedObject {

	private readonly Size size;
	private readonly double baseline;
	private readonly TextRunProperties properties;

	internal SpacerTextRun(Size size, double baseline, TextRunProperties properties) {
		this.size = size;
		this.baseline = baseline;
		this.properties = properties;
	}

	public override LineBreakCondition BreakBefore {
		get { return LineBreakCondition.BreakPossible; }
	}

	public override LineBreakCondition BreakAfter {
		get { return LineBreakCondition.BreakPossible; }
	}

	public override bool HasFixedSize {
		get { return true; }
	}

	public override CharacterBufferReference CharacterBufferReference {
		get { return new CharacterBufferReference(new string('\uFFFC', 1), 0); }
	}

	public override int Length {
		get { return 1; }
	}

	public override TextRunProperties Properties {
		get { return properties; }
	}

	public override TextEmbeddedObjectMetrics Format(double remainingParagraphWidth) {
		return new TextEmbeddedObjectMetrics(size.Width, size.Height, baseline);
	}

	public override Rect ComputeBoundingBox(bool rightToLeft, bool sideways) {
		return new Rect(0, -baseline, size.Width, size.Height);
	}

	public override void Draw(DrawingContext drawingContext, Point origin, bool rightToLeft, bool sideways) {
	}
}
