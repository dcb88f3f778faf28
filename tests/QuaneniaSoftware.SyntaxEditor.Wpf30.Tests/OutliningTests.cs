/*
 * Checks how manual outlining nodes follow edits of a 40-character document: deletions that cut
 * through nested nodes, and typing placed before a node.
 */
using System.Collections.Generic;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Outlining;
using Xunit;

namespace QuaneniaSoftware.SyntaxEditor.Wpf30.Tests {

	/// <summary>Manual outlining nodes kept in step with the text changes (OutliningCursor).</summary>
	public class OutliningTests {

		/// <summary>
		/// Builds the document in manual mode, adds each range as a node, deletes length characters
		/// at offset, and lists the remaining nodes as start-end in the order GetStartingNodes
		/// returns them.
		/// </summary>
		private static string DeleteAndListNodes(TextRange[] nodes, int offset, int length) {
			EditorDocument document = new EditorDocument();
			document.SetText(new string('x', 40));
			IOutliningManager manager = document.OutliningManager;
			manager.ActiveMode = OutliningMode.Manual;
			foreach (TextRange node in nodes)
				manager.AddManualNode(new TextSnapshotRange(document.CurrentSnapshot, node), null);

			document.DeleteText(TextChangeTypes.Delete, offset, length);

			List<string> ranges = new List<string>();
			foreach (IOutliningNode node in manager.GetStartingNodes(document.CurrentSnapshot.SnapshotRange))
				ranges.Add(node.SnapshotRange.StartOffset + "-" + node.SnapshotRange.EndOffset);
			return string.Join(" ", ranges);
		}

		[Fact]
		public void DeletingTheStartOfAnInnerNodeRemovesItAndShortensItsParentOnce() {
			string nodes = DeleteAndListNodes(new[] { new TextRange(0, 30), new TextRange(2, 5), new TextRange(10, 20) }, 8, 4);

			// Deleting 8 to 12 cuts away the start of node 10-20, which is dropped, while 0-30
			// loses 4 characters and becomes 0-26, and 2-5 lies before the cut.
			Assert.Equal("0-26 2-5", nodes);
		}

		[Fact]
		public void DeletingThroughTheEndOfANodeKeepsTheInnerNodesBeforeTheDeletedText() {
			string nodes = DeleteAndListNodes(new[] { new TextRange(0, 30), new TextRange(5, 20), new TextRange(7, 9) }, 12, 13);

			// Deleting 12 to 25 takes away the end of node 5-20, which is dropped, while 0-30
			// loses 13 characters and becomes 0-17, and 7-9 lies wholly before the cut.
			Assert.Equal("0-17 7-9", nodes);
		}

		[Fact]
		public void TypingAtTheStartOfTheDocumentMovesTheNodesAlong() {
			EditorDocument document = new EditorDocument();
			document.SetText(new string('x', 40));
			IOutliningManager manager = document.OutliningManager;
			manager.AddManualNode(new TextSnapshotRange(document.CurrentSnapshot, new TextRange(5, 10)), null);

			document.InsertText(TextChangeTypes.Typing, 0, "ab");

			TextRange range = Assert.Single(manager.GetStartingNodes(document.CurrentSnapshot.SnapshotRange)).SnapshotRange.TextRange;
			// The two characters typed at offset 0 shift the single node from 5-10 to 7-12.
			Assert.Equal("7-12", range.StartOffset + "-" + range.EndOffset);
		}
	}
}
