using System;
using System.Collections.Generic;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Outlining;

/// <summary>
/// Walks the outlining node tree of a document and keeps it in step with text changes.
/// </summary>
internal class OutliningCursor
{
	#region Private Fields
	int parentOffset;
	OutliningNode node;
	EditorHost host;
	int childIndex;
	List<PathEntry> path;
	#endregion

	#region Constructor

	/// <summary>
	/// Initializes a new instance of the <see cref="OutliningCursor"/> class.
	/// </summary>
	/// <param name="host">The host that owns the outlining tree.</param>
	/// <param name="root">The root node of the outlining tree.</param>
	public OutliningCursor(EditorHost host, OutliningNode root)
	{
		this.host = host;
		this.node = root;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="OutliningCursor"/> class.
	/// </summary>
	/// <param name="source">Source <see cref="OutliningCursor"/> object from which to create a clone.</param>
	OutliningCursor(OutliningCursor source)
	{
		this.parentOffset = source.parentOffset;
		this.node = source.node;
		this.host = source.host;

		// Copy the path
		if ((source.path != null) && (source.path.Count > 0))
		{
			this.path = new List<PathEntry>(source.path);
		}

		this.childIndex = source.childIndex;
	}
	#endregion

	#region Private Helpers

	/// <summary>
	/// Gets whether the specified offset lies within the child at the specified index.
	/// </summary>
	bool IsOffsetInChild(int index, int offset)
	{
		if ((index < 0) || (index >= this.node.Children.Count))
			return false;

		int relativeOffset = offset - this.parentOffset - this.node.StartOffset;
		if (this.node.Children[index].StartOffset > relativeOffset)
			return false;

		return this.GetChildEndOffset(index) > relativeOffset;
	}

	/// <summary>
	/// Moves the children that end past the specified offset out to the target node.
	/// </summary>
	void MoveOverflowingChildren(OutliningNode target, int targetIndex, int delta, int endOffset)
	{
		while (this.childIndex < this.node.Children.Count)
		{
			int childStart = this.node.Children[this.childIndex].StartOffset;

			if (childStart + this.node.StartOffset < endOffset)
			{
				if (childStart + this.node.StartOffset == endOffset - 1)
				{
					this.SelectChild(this.childIndex);
					this.SetCollapsed(true);
				}
				else
				{
					int childEnd = this.GetChildEndOffset(this.childIndex);

					if (childEnd + this.node.StartOffset < endOffset)
					{
						this.childIndex++;
					}
					else
					{
						int nodeStart = this.node.StartOffset;
						this.SelectChild(this.childIndex);
						this.MoveOverflowingChildren(target, targetIndex, delta + this.node.StartOffset, endOffset - nodeStart);
						this.PopNode();

						if (this.childIndex < this.node.Children.Count)
							this.node.Children[this.childIndex++].EndOffset = -1;
					}
				}
			}
			else
			{
				// Move all remaining children to the target
				while (this.childIndex < this.node.Children.Count)
				{
					OutliningNode child = this.node.Children[this.childIndex];
					child.StartOffset += delta;
					if (!child.IsOpenEnded)
						child.EndOffset += delta;

					target.Children.Insert(targetIndex++, child);
					this.node.Children.RemoveAt(this.childIndex);
				}
				return;
			}
		}
	}

	/// <summary>
	/// Gets whether the current node contains the specified offset.
	/// </summary>
	bool ContainsOffset(int offset)
	{
		if (this.node.IsRoot)
			return true;

		int relativeOffset = offset - this.parentOffset;
		if (this.node.StartOffset > relativeOffset)
			return false;

		return this.GetRelativeEndOffset() > relativeOffset;
	}

	/// <summary>
	/// Gets the end offset of the child at the specified index, relative to the current node.
	/// </summary>
	int GetChildEndOffset(int index)
	{
		if (!this.node.Children[index].IsOpenEnded)
			return this.node.Children[index].EndOffset;

		return this.GetRelativeEndOffset() - this.node.StartOffset;
	}

	/// <summary>
	/// Gets the end offset of the current node, relative to its parent.
	/// </summary>
	int GetRelativeEndOffset()
	{
		if (!this.node.IsOpenEnded)
			return this.node.EndOffset;

		int delta = 0;
		if (this.path != null)
		{
			foreach (PathEntry entry in this.path)
			{
				delta -= entry.Node.StartOffset;
				if (!entry.Node.IsOpenEnded)
					return entry.Node.EndOffset + delta;
			}
		}

		return this.host.TextLength + delta;
	}

	/// <summary>
	/// Moves inward to the specified child node.
	/// </summary>
	void PushNode(OutliningNode child)
	{
		if (this.path == null)
			this.path = new List<PathEntry>(2);

		this.path.Insert(0, new PathEntry(this.node, this.childIndex));
		this.parentOffset += this.node.StartOffset;
		this.node = child;
		this.childIndex = 0;
	}

	/// <summary>
	/// Moves outward to the parent node.
	/// </summary>
	void PopNode()
	{
		if ((this.path != null) && (this.path.Count != 0))
		{
			PathEntry entry = this.path[0];
			this.path.RemoveAt(0);
			this.parentOffset -= entry.Node.StartOffset;
			this.node = entry.Node;
			this.childIndex = entry.Index;
		}
	}
	#endregion

	#region TryCreateNodeInRange

	/// <summary>
	/// Creates a node for the specified range, removing nodes that conflict with it.
	/// </summary>
	public bool TryCreateNodeInRange(IOutliningNodeDefinition definition, TextRange range)
	{
		// Remove nodes that conflict with the start of the range
		this.SeekToOffset(range.StartOffset);
		while ((!this.node.IsRoot) &&
			((this.StartOffset == range.StartOffset) || (this.EndOffset - 1 == range.StartOffset) || (this.EndOffset <= range.EndOffset)))
		{
			this.SetCollapsed(true);
		}

		// Remove nodes that conflict with the end of the range
		this.SeekToOffset(range.EndOffset - 1);
		while ((!this.node.IsRoot) &&
			((this.StartOffset == range.EndOffset) || (this.EndOffset - 1 == range.EndOffset) || (this.StartOffset >= range.StartOffset)))
		{
			this.SetCollapsed(true);
		}

		// Create the new node
		this.SeekToOffset(range.StartOffset);
		OutliningNode newNode = new OutliningNode(definition);
		newNode.StartOffset = range.StartOffset - this.parentOffset - this.node.StartOffset;
		newNode.EndOffset = range.EndOffset - this.parentOffset - this.node.StartOffset;
		this.node.Children.Insert(this.childIndex++, newNode);

		// Move the following children that start inside the new node into it
		while (this.childIndex < this.node.Children.Count)
		{
			OutliningNode child = this.node.Children[this.childIndex];
			if (child.StartOffset >= newNode.EndOffset)
				break;

			this.node.Children.RemoveAt(this.childIndex);
			child.StartOffset -= newNode.StartOffset;
			if (!child.IsOpenEnded)
				child.EndOffset -= newNode.StartOffset;

			newNode.Children.Add(child);
		}

		this.SeekToOffset(range.StartOffset);
		this.host.InvalidateRange(new TextSnapshotRange(((ITextDocument)this.host.Document).CurrentSnapshot, range));
		return true;
	}
	#endregion

	#region InsertNodeAt

	/// <summary>
	/// Inserts a new open node at the specified offset.
	/// </summary>
	public void InsertNodeAt(IOutliningNodeDefinition definition, int offset)
	{
		OutliningNode newNode = new OutliningNode(definition);
		newNode.StartOffset = offset - this.parentOffset - this.node.StartOffset;
		newNode.EndOffset = newNode.StartOffset;

		this.node.Children.Insert(this.childIndex, newNode);
		this.host.InvalidateRange(new TextSnapshotRange(((ITextDocument)this.host.Document).CurrentSnapshot, offset, offset));

		this.SelectChild(this.childIndex);
		this.NotifyRangeChanged();
	}
	#endregion

	#region FindNodeEndOffset

	/// <summary>
	/// Moves toward the specified offset and returns the next node boundary.
	/// </summary>
	public int FindNodeEndOffset(int offset)
	{
		if (offset < this.host.TextLength)
		{
			if (this.childIndex < this.node.Children.Count)
			{
				if (this.IsOffsetInChild(this.childIndex, offset))
					this.PushNode(this.node.Children[this.childIndex]);
			}
			else if (!this.ContainsOffset(offset))
			{
				// Move outward until the offset is contained
				while (!this.node.IsRoot)
				{
					this.PopNode();
					this.childIndex++;
					if (this.ContainsOffset(offset))
						break;
				}

				if ((this.childIndex < this.node.Children.Count) && this.IsOffsetInChild(this.childIndex, offset))
					this.PushNode(this.node.Children[this.childIndex]);
			}
		}

		if (this.childIndex >= this.node.Children.Count)
			return this.parentOffset + this.GetRelativeEndOffset() - 1;

		return this.parentOffset + this.node.StartOffset + this.node.Children[this.childIndex].StartOffset;
	}
	#endregion

	#region AdvanceToNextNode

	/// <summary>
	/// Moves to the next node in document order.
	/// </summary>
	/// <param name="skipCollapsed">Whether the children of collapsed nodes are skipped.</param>
	public bool AdvanceToNextNode(bool skipCollapsed)
	{
		if ((!skipCollapsed || !this.node.IsCollapsed) && (this.childIndex < this.node.Children.Count))
		{
			this.SelectChild(this.childIndex);
			return true;
		}

		if (this.node.IsRoot)
			return false;

		this.PopNode();
		this.childIndex++;
		return this.AdvanceToNextNode(skipCollapsed);
	}
	#endregion

	#region Cloning

	/// <summary>
	/// Creates a cursor positioned on the child at the specified index.
	/// </summary>
	public OutliningCursor CreateChildCursor(int index)
	{
		if ((index < 0) || (index >= this.node.Children.Count))
			return null;

		OutliningCursor cursor = new OutliningCursor(this);
		cursor.childIndex = index;
		cursor.PushNode(this.node.Children[index]);
		return cursor;
	}

	/// <summary>
	/// Creates a copy of this cursor.
	/// </summary>
	public OutliningCursor Clone()
	{
		return new OutliningCursor(this);
	}

	/// <summary>
	/// Creates a copy of this cursor positioned on the parent node.
	/// </summary>
	public OutliningCursor CloneAndDescend()
	{
		if (this.node.IsRoot)
			return null;

		OutliningCursor cursor = new OutliningCursor(this);
		cursor.PopNode();
		return cursor;
	}
	#endregion

	#region ApplyTextChange

	/// <summary>
	/// Ends the current node at the specified offset.
	/// </summary>
	public void ApplyTextChange(int offset)
	{
		if (this.node.IsRoot)
			return;

		int relativeOffset = offset - this.parentOffset;
		if (this.node.StartOffset >= relativeOffset)
			throw new ArgumentOutOfRangeException("offset");

		bool overflows = (this.childIndex < this.node.Children.Count) &&
			(this.node.Children[this.node.Children.Count - 1].EndOffset + this.node.StartOffset >= relativeOffset);
		this.node.EndOffset = relativeOffset;

		if (overflows)
		{
			OutliningCursor cursor = this.Clone();
			cursor.MoveOverflowingChildren(this.path[0].Node, this.path[0].Index + 1, this.node.StartOffset, relativeOffset);
		}

		this.host.InvalidateRange(new TextSnapshotRange(((ITextDocument)this.host.Document).CurrentSnapshot, offset, offset));
		this.PopNode();
		this.childIndex++;
	}
	#endregion

	#region Properties

	/// <summary>
	/// Gets the absolute end offset of the current node.
	/// </summary>
	public int EndOffset
	{
		get
		{
			return this.parentOffset + this.GetRelativeEndOffset();
		}
	}

	/// <summary>
	/// Gets the text range of the current node.
	/// </summary>
	public TextSnapshotRange NodeRange
	{
		get
		{
			return new TextSnapshotRange(((ITextDocument)this.host.Document).CurrentSnapshot, this.StartOffset, this.EndOffset);
		}
	}

	/// <summary>
	/// Gets the absolute start offset of the current node.
	/// </summary>
	public int StartOffset
	{
		get
		{
			return this.parentOffset + this.node.StartOffset;
		}
	}

	/// <summary>
	/// Gets the current node.
	/// </summary>
	public OutliningNode CurrentNode
	{
		get
		{
			return this.node;
		}
	}

	/// <summary>
	/// Gets the host that owns the outlining tree.
	/// </summary>
	public EditorHost Host
	{
		get
		{
			return this.host;
		}
	}

	/// <summary>
	/// Gets the number of ancestors of the current node.
	/// </summary>
	public int StackDepth
	{
		get
		{
			if (this.path == null)
				return 0;

			return this.path.Count;
		}
	}
	#endregion

	#region FindChildIndex

	/// <summary>
	/// Finds the index of the child that contains the specified offset.
	/// </summary>
	/// <returns>
	/// The index of the child, or the bitwise complement of the index where such a child would be.
	/// </returns>
	public int FindChildIndex(int offset)
	{
		int relativeOffset = offset - this.parentOffset - this.node.StartOffset;
		int low = 0;
		int high = this.node.Children.Count - 1;

		// A simple binary search on a sorted collection
		while (low <= high)
		{
			int mid = (low + high) / 2;

			if ((relativeOffset >= this.node.Children[mid].StartOffset) && (relativeOffset < this.GetChildEndOffset(mid)))
				return mid;

			if (relativeOffset >= this.node.Children[mid].StartOffset)
				low = mid + 1;
			else
				high = mid - 1;
		}

		if (high < 0)
			return -1;

		if (relativeOffset >= this.node.Children[high].StartOffset)
			return ~(high + 1);

		return ~high;
	}
	#endregion

	#region Navigation

	/// <summary>
	/// Moves to the deepest node that contains the specified offset.
	/// </summary>
	public void SeekToOffset(int offset)
	{
		this.ResetToRoot();

		if (offset == this.host.TextLength)
		{
			while ((this.node.Children.Count > 0) && this.node.Children[this.node.Children.Count - 1].IsOpenEnded)
				this.SelectChild(this.node.Children.Count - 1);

			this.childIndex = this.node.Children.Count;
			return;
		}

		while (true)
		{
			int index = this.FindChildIndex(offset);
			if (index < 0)
			{
				this.childIndex = ~index;
				return;
			}

			this.childIndex = index;
			this.PushNode(this.node.Children[this.childIndex]);
		}
	}

	/// <summary>
	/// Moves inward to the child at the specified index.
	/// </summary>
	public void SelectChild(int index)
	{
		if ((index < 0) || (index >= this.node.Children.Count))
			return;

		this.childIndex = index;
		this.PushNode(this.node.Children[index]);
	}

	/// <summary>
	/// Moves outward to the parent node, unless the current node is the root.
	/// </summary>
	public void DescendIfPossible()
	{
		if (!this.node.IsRoot)
			this.PopNode();
	}

	/// <summary>
	/// Moves back to the root node.
	/// </summary>
	public void ResetToRoot()
	{
		this.parentOffset = 0;
		this.childIndex = 0;

		if ((this.path != null) && (this.path.Count > 0))
		{
			this.node = this.path[this.path.Count - 1].Node;
			this.path.Clear();
		}
	}
	#endregion

	#region NotifyRangeChanged

	/// <summary>
	/// Opens the end of the current node and moves the following siblings into it.
	/// </summary>
	public void NotifyRangeChanged()
	{
		if (this.node.IsRoot || this.node.IsOpenEnded)
			return;

		int oldEndOffset = this.EndOffset;
		this.node.EndOffset = -1;

		OutliningNode parent = this.path[0].Node;
		int index = this.path[0].Index + 1;

		if (index < parent.Children.Count)
		{
			// Find the deepest open node at the end of the current node
			OutliningNode target = this.node;
			int delta = -target.StartOffset;
			while ((target.Children.Count > 0) && target.Children[target.Children.Count - 1].IsOpenEnded)
			{
				target = target.Children[target.Children.Count - 1];
				delta -= target.StartOffset;
			}

			// Move the following siblings into it
			while (index < parent.Children.Count)
			{
				OutliningNode sibling = parent.Children[index];
				parent.Children.RemoveAt(index);
				sibling.StartOffset += delta;

				if (sibling.StartOffset > 0)
				{
					if (!sibling.IsOpenEnded)
						sibling.EndOffset += delta;

					target.Children.Add(sibling);
				}
			}
		}

		this.host.InvalidateRange(new TextSnapshotRange(((ITextDocument)this.host.Document).CurrentSnapshot, oldEndOffset, this.EndOffset));
	}
	#endregion

	#region SetCollapsed

	/// <summary>
	/// Removes the current node and moves to its parent.
	/// </summary>
	/// <param name="keepChildren">Whether the children of the removed node are moved into its parent.</param>
	public void SetCollapsed(bool keepChildren)
	{
		if (this.node.IsRoot)
			return;

		OutliningNode removedNode = this.node;
		this.host.InvalidateRange(this.NodeRange);
		this.PopNode();

		if (this.childIndex < this.node.Children.Count)
		{
			int index = this.childIndex;
			this.node.Children.RemoveAt(index);

			if (keepChildren)
			{
				foreach (OutliningNode child in removedNode.Children)
				{
					child.StartOffset += removedNode.StartOffset;
					if (!child.IsOpenEnded)
						child.EndOffset += removedNode.StartOffset;

					this.node.Children.Insert(index++, child);
				}
			}
		}
	}
	#endregion

	#region ApplyTextDeletion

	/// <summary>
	/// Updates the nodes after text was deleted.
	/// </summary>
	public void ApplyTextDeletion(int offset, int length)
	{
		this.SeekToOffset(offset);

		if ((!this.node.IsRoot) && this.node.IsCollapsed)
			this.host.SetNodeCollapsed(this, false);

		if ((!this.node.IsRoot) && (offset == this.StartOffset))
			this.SetCollapsed(true);

		if (this.childIndex < this.node.Children.Count)
			this.SelectChild(this.childIndex);

		int endOffset = offset + length;

		while (!this.node.IsRoot)
		{
			bool descend = false;
			bool removed = false;

			if (offset > this.StartOffset)
			{
				if (endOffset >= this.EndOffset)
				{
					if (this.host.ActiveMode == OutliningMode.Automatic)
					{
						this.NotifyRangeChanged();
						descend = true;
					}
					else
					{
						// The kept children lie before the deleted text: go on after them
						int keptCount = this.node.Children.Count;
						this.SetCollapsed(true);
						this.childIndex += keptCount;
						removed = true;
					}
				}
				else
				{
					if (!this.node.IsOpenEnded)
						this.node.EndOffset -= length;
					descend = true;
				}
			}
			else if (endOffset <= this.StartOffset)
			{
				// The node follows the deleted text
				this.node.StartOffset -= length;
				if (!this.node.IsOpenEnded)
					this.node.EndOffset -= length;
			}
			else if (endOffset < this.EndOffset)
			{
				this.SetCollapsed(true);
				removed = true;
				descend = true;
			}
			else
			{
				this.SetCollapsed(false);
				removed = true;
			}

			if (descend && (this.childIndex < this.node.Children.Count))
			{
				this.SelectChild(this.childIndex);
				continue;
			}

			if (!removed)
			{
				this.PopNode();
				this.childIndex++;
			}

			if (this.childIndex < this.node.Children.Count)
				this.SelectChild(this.childIndex);
		}
	}
	#endregion

	#region ApplyTextInsertion

	/// <summary>
	/// Updates the nodes after text was inserted.
	/// </summary>
	public void ApplyTextInsertion(int offset, int length)
	{
		this.SeekToOffset(offset);

		if ((!this.node.IsRoot) && this.node.IsCollapsed && (offset > this.StartOffset))
			this.host.SetNodeCollapsed(this, false);

		if ((this.node.IsRoot || (offset > this.StartOffset)) && (this.childIndex < this.node.Children.Count))
			this.SelectChild(this.childIndex);

		while (!this.node.IsRoot)
		{
			if (offset > this.StartOffset)
			{
				// The node contains the inserted text
				if (!this.node.IsOpenEnded)
					this.node.EndOffset += length;
			}
			else
			{
				// The node follows the inserted text
				this.node.StartOffset += length;
				if (!this.node.IsOpenEnded)
					this.node.EndOffset += length;
			}

			this.PopNode();
			this.childIndex++;

			if (this.childIndex < this.node.Children.Count)
				this.SelectChild(this.childIndex);
		}
	}
	#endregion

	#region Nested Struct: PathEntry

	/// <summary>
	/// An ancestor of the current node and the index of the child that was entered.
	/// </summary>
	struct PathEntry
	{
		public int Index;
		public OutliningNode Node;

		public PathEntry(OutliningNode node, int index)
		{
			this.Node = node;
			this.Index = index;
		}
	}
	#endregion
}
