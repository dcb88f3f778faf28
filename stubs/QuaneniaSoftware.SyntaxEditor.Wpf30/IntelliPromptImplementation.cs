// Stand-in for IntelliPrompt implementations of the syntax editor core (QuaneniaSoftware.Windows.Controls.SyntaxEditor
// .IntelliPrompt.Implementation) that 054's files create: completion filters, the quick info session (a popup with
// 054's IntelliPromptQuickInfo) and the content provider of plain text.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QuaneniaSoftware.Text;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation {

	/// <summary>A completion filter that hides the items its predicate refuses while it is active.</summary>
	public class CompletionFilter : ICompletionFilter {

		private readonly Func<ICompletionSession, ICompletionItem, bool> predicate;

		public CompletionFilter(string key, object content, Func<ICompletionSession, ICompletionItem, bool> predicate) {
			if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");
			Key = key;
			Content = content;
			this.predicate = predicate;
			DisplayMode = CompletionFilterDisplayMode.ToggleButton;
		}

		public string Key { get; private set; }
		public object Content { get; set; }
		public CompletionFilterDisplayMode DisplayMode { get; set; }
		public string GroupName { get; set; }
		public object ToolTip { get; set; }
		public bool IsActive { get; set; }

		/// <summary>Returns whether <paramref name="item"/> is hidden: the predicate refuses it.</summary>
		public bool Filter(ICompletionSession session, ICompletionItem item) {
			return predicate != null && !predicate(session, item);
		}
	}

	/// <summary>Makes the content of a quick info popup from plain text.</summary>
	public class PlainTextContentProvider : IContentProvider {

		private readonly string text;

		public PlainTextContentProvider(string text) {
			this.text = text ?? string.Empty;
		}

		/// <summary>Returns a provider of the text of the range, at most <paramref name="maxLines"/> lines (0 for all).</summary>
		public static IContentProvider GenerateContent(TextSnapshotRange snapshotRange, int maxLines) {
			string text = snapshotRange.IsDeleted ? string.Empty : snapshotRange.Text;
			if (maxLines > 0) {
				string[] lines = text.Split('\n');
				if (lines.Length > maxLines)
					text = string.Join("\n", lines, 0, maxLines) + "\n...";
			}
			return new PlainTextContentProvider(text);
		}

		public object GetContent() {
			return new TextBlock { Text = text, FontFamily = new System.Windows.Media.FontFamily(SyntaxEditor.GetSourceCodeFontFamilyName()) };
		}
	}

	/// <summary>A quick info session: a popup under a range of a view that shows its content.</summary>
	public class QuickInfoSession : IQuickInfoSession {

		private Popup popup;
		private TextRange textRange;

		public object Context { get; set; }

		public object Content { get; set; }

		public bool ClosesOnLostFocus {
			get { return true; }
		}

		public bool IsOpen {
			get { return popup != null && popup.IsOpen; }
		}

		public IIntelliPromptSessionType SessionType {
			get { return IntelliPromptSessionTypes.QuickInfo; }
		}

		public IEditorView View { get; private set; }

		/// <summary>Opens the popup below <paramref name="range"/> of <paramref name="view"/>.</summary>
		public void Open(IEditorView view, TextRange range) {
			if (view == null) throw new ArgumentNullException("view");
			View = view;
			textRange = range;
			popup = new Popup { Child = new Border { Child = new ContentControl { Content = Content }, Background = System.Windows.SystemColors.InfoBrush, BorderBrush = System.Windows.SystemColors.InfoTextBrush, BorderThickness = new Thickness(1) }, PlacementTarget = view.VisualElement, Placement = PlacementMode.Relative, StaysOpen = true };
			Reposition();
			popup.IsOpen = true;
			view.SyntaxEditor.IntelliPrompt.Sessions.Add(this);
		}

		public void Reposition() {
			if (popup == null || View == null)
				return;
			TextBounds bounds = View.GetCharacterBounds(View.OffsetToPosition(textRange.StartOffset));
			Point location = View.TransformFromTextArea(new Point(bounds.Left, bounds.Bottom));
			popup.HorizontalOffset = location.X;
			popup.VerticalOffset = location.Y;
		}

		public void Close(bool complete) {
			if (popup != null) {
				popup.IsOpen = false;
				popup = null;
			}
			if (View != null)
				View.SyntaxEditor.IntelliPrompt.Sessions.Remove(this);
		}
	}
}
