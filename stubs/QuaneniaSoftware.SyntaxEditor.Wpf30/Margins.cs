// Stand-in for the syntax editor core's margin contracts (QuaneniaSoftware.Windows.Controls.SyntaxEditor.Margins):
// where a margin goes around an editor or printer view, and the word-wrap glyph margin base.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QuaneniaSoftware.Text.Utility;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Margins {

	/// <summary>Where a margin goes around an editor view.</summary>
	public enum EditorViewMarginPlacement {
		Left,
		ScrollableLeft,
		ScrollableTop,
		ScrollableRight,
		ScrollableBottom,
	}

	/// <summary>Where a margin goes around a printed page.</summary>
	public enum PrinterViewMarginPlacement {
		Left,
		Top,
		Right,
		Bottom,
	}

	/// <summary>A margin of an editor view.</summary>
	public interface IEditorViewMargin : IOrderable {
		EditorViewMarginPlacement Placement { get; }
	}

	/// <summary>A margin of a printed page.</summary>
	public interface IPrinterViewMargin : IOrderable {
		PrinterViewMarginPlacement Placement { get; }
	}

	/// <summary>A margin that marks the view lines that are continued on the next line by word wrap.</summary>
	public abstract class TextWordWrapGlyphMarginBase : Control {

		private readonly ITextView view;

		protected TextWordWrapGlyphMarginBase(ITextView view) {
			if (view == null) throw new ArgumentNullException("view");
			this.view = view;
			Width = 12;
			view.TextAreaLayout += OnViewTextAreaLayout;
		}

		/// <summary>Gets the view that owns the margin.</summary>
		public ITextView View {
			get { return view; }
		}

		private void OnViewTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs e) {
			InvalidateVisual();
		}

		/// <summary>Draws a hook beside each visible line that has no hard line break.</summary>
		protected override void OnRender(DrawingContext drawingContext) {
			base.OnRender(drawingContext);
			Pen pen = new Pen(Foreground ?? Brushes.Gray, 1);
			foreach (ITextViewLine line in view.VisibleViewLines) {
				if (line.HasHardLineBreak)
					continue;
				Rect bounds = view.TransformFromTextArea(line.Bounds);
				double y = bounds.Top + bounds.Height / 2;
				drawingContext.DrawLine(pen, new Point(2, y), new Point(ActualWidth - 2, y));
				drawingContext.DrawLine(pen, new Point(2, y), new Point(5, y - 3));
				drawingContext.DrawLine(pen, new Point(2, y), new Point(5, y + 3));
			}
		}
	}
}
