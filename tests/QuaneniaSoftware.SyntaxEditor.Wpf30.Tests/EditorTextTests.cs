/*
 * Calls DeleteHorizontalWhitespaceAction's private static DeleteWhitespaceSegments by reflection
 * on a document snapshot, with no view involved.
 */
using System.Reflection;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions;
using Xunit;

namespace QuaneniaSoftware.SyntaxEditor.Wpf30.Tests {

	/// <summary>Edits of the editor's text that run below the view.</summary>
	public class EditorTextTests {

		[Fact]
		public void DeletingHorizontalWhitespaceInASelectionLeavesOneSpaceBetweenWords() {
			TextDocument document = new CodeDocument();
			document.SetText("a   b\t\tc d\n  e  ");
			MethodInfo deleteWhitespaceSegments = typeof(DeleteHorizontalWhitespaceAction).GetMethod("DeleteWhitespaceSegments", BindingFlags.NonPublic | BindingFlags.Static);

			// Range 0 to 16 covers the whole 16-character text, and the boxed result says whether
			// changes were applied.
			object applied = deleteWhitespaceSegments.Invoke(null, new object[] { document.CurrentSnapshot, new[] { new TextRange(0, 16) }, new TextChangeOptions() });

			Assert.Equal(true, applied);
			// Runs of spaces and tabs between words shrink to one space, while the spaces before
			// and after 'e' are dropped and the newline stays.
			Assert.Equal("a b c d\ne", document.CurrentSnapshot.Text);
		}
	}
}
