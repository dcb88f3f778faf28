// Stand-in for the rest of 054's partial class EditorSelectionMargin (QuaneniaSoftware.Windows.Controls.SyntaxEditor
// .Primitives), whose other part is not in the suite: the fields and dependency properties its part uses.
using System.Windows;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {

	public partial class EditorSelectionMargin {

		public static readonly DependencyProperty SavedChangesMarkBrushProperty;
		public static readonly DependencyProperty UnsavedChangesMarkBrushProperty;

		private readonly IEditorView view;
		private CustomDrawElement customDrawElement;
	}
}
