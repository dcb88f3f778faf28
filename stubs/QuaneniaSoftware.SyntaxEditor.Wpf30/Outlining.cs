// Stand-in for the syntax editor core's outlining (QuaneniaSoftware.Windows.Controls.SyntaxEditor.Outlining): the
// outlining modes and states, the node tree (offsets relative to the parent node, kept up to date through 054's
// OutliningCursor), the host the cursor reports to, and a manager that holds manual nodes.
using System;
using System.Collections.Generic;
using QuaneniaSoftware.Text;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Outlining {

	/// <summary>How a document's outlining nodes are made.</summary>
	public enum OutliningMode {
		None,
		Manual,
		Automatic,
	}

	/// <summary>What the outlining nodes of a range look like, for the outlining margin.</summary>
	[Flags]
	public enum OutliningState {
		None = 0,
		IsOpen = 1,
		IsTopLevel = 2,
		HasCollapsedNode = 4,
		HasExpandedNodeStart = 8,
		HasExpandedNodeEnd = 16,
	}

	/// <summary>The kind of an outlining node (a region, a block ...).</summary>
	public interface IOutliningNodeDefinition {
		string Key { get; }
		bool IsCollapsible { get; }
		bool IsDefaultCollapsed { get; }
	}

	/// <summary>A language service that finds the outlining nodes of a document.</summary>
	public interface IOutliner {
		OutliningMode DefaultMode { get; }
	}

	/// <summary>A node of a document's outlining tree, with its range in the current snapshot.</summary>
	public interface IOutliningNode {
		IOutliningNodeDefinition Definition { get; }
		bool IsCollapsed { get; set; }
		bool IsRoot { get; }
		IOutliningNode ParentNode { get; }
		TextSnapshotRange SnapshotRange { get; }
		/// <summary>Returns the deepest node that holds <paramref name="offset"/>.</summary>
		IOutliningNode FindNodeRecursive(int offset);
	}

	/// <summary>The outlining nodes of a document.</summary>
	public interface IOutliningManager {
		OutliningMode ActiveMode { get; set; }
		IOutliningNode RootNode { get; }
		void AddManualNode(TextSnapshotRange snapshotRange, IOutliningNodeDefinition definition);
		IEnumerable<IOutliningNode> GetStartingNodes(TextSnapshotRange snapshotRange);
		OutliningState GetOutliningState(TextSnapshotRange snapshotRange);
	}

	/// <summary>
	/// A node of the outlining tree. <see cref="StartOffset"/> and <see cref="EndOffset"/> are relative to the start of
	/// the parent node; an <see cref="EndOffset"/> below zero marks a node that is open at its end.
	/// </summary>
	public class OutliningNode {

		private readonly List<OutliningNode> children = new List<OutliningNode>();

		public OutliningNode(IOutliningNodeDefinition definition) {
			Definition = definition;
			IsCollapsed = definition != null && definition.IsDefaultCollapsed;
		}

		internal static OutliningNode CreateRoot() {
			OutliningNode root = new OutliningNode(null);
			root.IsRoot = true;
			root.EndOffset = -1;
			return root;
		}

		public IOutliningNodeDefinition Definition { get; private set; }

		public List<OutliningNode> Children {
			get { return children; }
		}

		public int StartOffset { get; set; }

		public int EndOffset { get; set; }

		public bool IsOpenEnded {
			get { return EndOffset < 0; }
		}

		public bool IsRoot { get; private set; }

		public bool IsCollapsed { get; set; }
	}

	/// <summary>What an outlining cursor reports to: the document, its length and the ranges to lay out again.</summary>
	public class EditorHost {

		private readonly IEditorDocument document;

		public EditorHost(IEditorDocument document) {
			this.document = document;
		}

		public event EventHandler<TextSnapshotRangeEventArgs> RangeInvalidated;

		public IEditorDocument Document {
			get { return document; }
		}

		public OutliningMode ActiveMode { get; set; }

		public int TextLength {
			get { return document.CurrentSnapshot.Length; }
		}

		public void InvalidateRange(TextSnapshotRange snapshotRange) {
			EventHandler<TextSnapshotRangeEventArgs> handler = RangeInvalidated;
			if (handler != null)
				handler(this, new TextSnapshotRangeEventArgs(snapshotRange));
		}

		/// <summary>Collapses or expands the node the cursor is on.</summary>
		internal void SetNodeCollapsed(OutliningCursor cursor, bool collapsed) {
			if (cursor.CurrentNode.IsRoot || cursor.CurrentNode.IsCollapsed == collapsed)
				return;
			cursor.CurrentNode.IsCollapsed = collapsed;
			InvalidateRange(cursor.NodeRange);
		}
	}

	/// <summary>The outlining tree of an editor document: manual nodes, moved along with the text changes.</summary>
	internal sealed class OutliningManager : IOutliningManager {

		private readonly EditorHost host;
		private readonly OutliningNode root = OutliningNode.CreateRoot();

		internal OutliningManager(IEditorDocument document) {
			host = new EditorHost(document);
			document.TextChanged += OnDocumentTextChanged;
		}

		public OutliningMode ActiveMode {
			get { return host.ActiveMode; }
			set { host.ActiveMode = value; }
		}

		public IOutliningNode RootNode {
			get { return new NodeView(this, root, null, 0); }
		}

		public void AddManualNode(TextSnapshotRange snapshotRange, IOutliningNodeDefinition definition) {
			TextRange range = snapshotRange.TranslateTo(host.Document.CurrentSnapshot, TextRangeTrackingModes.Default).TextRange.NormalizedTextRange;
			if (range.IsZeroLength)
				return;
			new OutliningCursor(host, root).TryCreateNodeInRange(definition ?? ManualNodeDefinition.Instance, range);
		}

		public IEnumerable<IOutliningNode> GetStartingNodes(TextSnapshotRange snapshotRange) {
			TextRange range = snapshotRange.TranslateTo(host.Document.CurrentSnapshot, TextRangeTrackingModes.Default).TextRange.NormalizedTextRange;
			List<IOutliningNode> result = new List<IOutliningNode>();
			CollectStartingNodes(new NodeView(this, root, null, 0), range, result);
			return result;
		}

		public OutliningState GetOutliningState(TextSnapshotRange snapshotRange) {
			TextRange range = snapshotRange.TranslateTo(host.Document.CurrentSnapshot, TextRangeTrackingModes.Default).TextRange.NormalizedTextRange;
			OutliningState state = OutliningState.None;
			NodeView node = (NodeView)RootNode.FindNodeRecursive(range.StartOffset);
			if (node != null && !node.IsRoot)
				state |= OutliningState.IsOpen;
			else
				state |= OutliningState.IsTopLevel;
			foreach (IOutliningNode starting in GetStartingNodes(snapshotRange))
				state |= starting.IsCollapsed ? OutliningState.HasCollapsedNode : OutliningState.HasExpandedNodeStart;
			List<NodeView> all = new List<NodeView>();
			CollectAll(new NodeView(this, root, null, 0), all);
			foreach (NodeView view in all) {
				TextRange nodeRange = view.SnapshotRange.TextRange;
				if (!view.IsCollapsed && nodeRange.EndOffset > range.StartOffset && nodeRange.EndOffset <= range.EndOffset && nodeRange.StartOffset < range.StartOffset)
					state |= OutliningState.HasExpandedNodeEnd;
			}
			return state;
		}

		private static void CollectAll(NodeView parent, List<NodeView> result) {
			foreach (NodeView child in parent.GetChildren()) {
				result.Add(child);
				CollectAll(child, result);
			}
		}

		private static void CollectStartingNodes(NodeView parent, TextRange range, List<IOutliningNode> result) {
			foreach (NodeView child in parent.GetChildren()) {
				int start = child.SnapshotRange.StartOffset;
				if (start >= range.StartOffset && start < Math.Max(range.EndOffset, range.StartOffset + 1))
					result.Add(child);
				CollectStartingNodes(child, range, result);
			}
		}

		private void OnDocumentTextChanged(object sender, TextSnapshotChangedEventArgs e) {
			foreach (ITextChangeOperation operation in e.TextChange.Operations) {
				if (operation.HasDeletion)
					new OutliningCursor(host, root).ApplyTextDeletion(operation.StartOffset, operation.DeletedText.Length);
				if (operation.HasInsertion)
					new OutliningCursor(host, root).ApplyTextInsertion(operation.StartOffset, operation.InsertedText.Length);
			}
		}

		/// <summary>A node as seen from the tree: its parent and its start in the document.</summary>
		private sealed class NodeView : IOutliningNode {

			private readonly OutliningManager manager;
			private readonly OutliningNode node;
			private readonly NodeView parent;
			private readonly int absoluteStart;

			internal NodeView(OutliningManager manager, OutliningNode node, NodeView parent, int absoluteStart) {
				this.manager = manager;
				this.node = node;
				this.parent = parent;
				this.absoluteStart = absoluteStart;
			}

			public IOutliningNodeDefinition Definition {
				get { return node.Definition; }
			}

			public bool IsCollapsed {
				get { return node.IsCollapsed; }
				set {
					if (node.IsRoot || node.IsCollapsed == value)
						return;
					node.IsCollapsed = value;
					manager.host.InvalidateRange(SnapshotRange);
				}
			}

			public bool IsRoot {
				get { return node.IsRoot; }
			}

			public IOutliningNode ParentNode {
				get { return parent; }
			}

			public TextSnapshotRange SnapshotRange {
				get {
					ITextSnapshot snapshot = manager.host.Document.CurrentSnapshot;
					int end = node.IsOpenEnded ? (parent != null ? parent.SnapshotRange.EndOffset : snapshot.Length) : absoluteStart - node.StartOffset + node.EndOffset;
					if (node.IsRoot)
						end = snapshot.Length;
					return new TextSnapshotRange(snapshot, Math.Min(absoluteStart, snapshot.Length), Math.Min(end, snapshot.Length));
				}
			}

			internal IEnumerable<NodeView> GetChildren() {
				foreach (OutliningNode child in node.Children)
					yield return new NodeView(manager, child, this, absoluteStart + child.StartOffset);
			}

			public IOutliningNode FindNodeRecursive(int offset) {
				foreach (NodeView child in GetChildren()) {
					TextRange range = child.SnapshotRange.TextRange;
					if (offset >= range.StartOffset && offset < range.EndOffset)
						return child.FindNodeRecursive(offset);
				}
				return this;
			}
		}

		/// <summary>The definition of the nodes made from a selection.</summary>
		private sealed class ManualNodeDefinition : IOutliningNodeDefinition {

			internal static readonly ManualNodeDefinition Instance = new ManualNodeDefinition();

			public string Key {
				get { return "Manual"; }
			}

			public bool IsCollapsible {
				get { return true; }
			}

			public bool IsDefaultCollapsed {
				get { return true; }
			}
		}
	}
}
