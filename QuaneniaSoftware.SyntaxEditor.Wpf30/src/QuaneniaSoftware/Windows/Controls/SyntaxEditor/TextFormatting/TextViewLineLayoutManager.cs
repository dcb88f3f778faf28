/*
 * Caches line layouts for a text view and tracks which of them document changes have made stale.
 * Changes arrive through UpdateSnapshot or InvalidateRange and are not applied at once. Each
 * change becomes a pending range with its length delta, or the whole batch collapses into a single
 * invalidate-all marker. CommitSnapshot applies the batch to the cache and makes the pending
 * snapshot current. GetVisibleLines commits first, then walks layouts from the scroll position and
 * stacks visual lines until the available height is filled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.TextFormatting;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Tagging;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.TextFormatting
{
	/// <summary>
	/// Provides layout services for a collection of <see cref="TextViewLineLayout"/> instances.
	/// </summary>
	internal class TextViewLineLayoutManager
	{
		// Constants
		internal const int DefaultCapacity = 200;
		/// <summary>
		/// The check runs before each add, so the list can reach 36 ranges; the 37th inclusion is
		/// turned into invalidate-all instead.
		/// </summary>
		private const int InvalidationListCapacity = 35;	// The number of pending invalidation ranges above which everything is invalidated
		internal const double UnboundedHeight = 3578000;

		// Fields
		private ITextSnapshot						currentSnapshot;			// The backing field for the CurrentSnapshot property
		/// <summary>
		/// Differs from currentSnapshot between an UpdateSnapshot call and the next CommitSnapshot.
		/// </summary>
		private ITextSnapshot						pendingSnapshot;			// The backing field for the PendingSnapshot property
		private EventHandler						layoutInvalidated;			// Raised when the layout has been invalidated
		private EventHandler						snapshotUpdated;			// Raised when the pending snapshot has been updated
		/// <summary>
		/// An entry at index 0 whose Range is TextRange.Deleted stands for invalidate-all.
		/// </summary>
		private List<PendingChange>					pendingInvalidationsList = new List<PendingChange>();	// A list of invalidation ranges that are pending because invalidations were batched
		private LayoutCache							layoutCache = new LayoutCache();	// A cache of line layouts

		internal TextViewLineLayoutManager(ITextSnapshot snapshot)
		{
			// currentSnapshot is still null here, so UpdateSnapshot queues invalidate-all, and the
			// commit then makes the snapshot current.
			this.UpdateSnapshot(snapshot, (ITextChange) null);
			this.CommitSnapshot();
		}

		/// <summary>
		/// Locks on this instance while the handler list changes; the same applies to the other
		/// three add/remove methods.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddLayoutInvalidated(EventHandler handler)
		{
			this.layoutInvalidated += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveLayoutInvalidated(EventHandler handler)
		{
			this.layoutInvalidated -= handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddSnapshotUpdated(EventHandler handler)
		{
			this.snapshotUpdated += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveSnapshotUpdated(EventHandler handler)
		{
			this.snapshotUpdated -= handler;
		}

		private void EnsureBatchedInvalidationsAreProcessed()
		{
			// With an empty cache there is nothing to invalidate, but the list is still cleared
			// below, so those pending ranges are dropped.
			if (this.layoutCache.LayoutCount > 0)
			{
				if (this.HasPendingInvalidateAll)
				{
					this.layoutCache.ClearLayouts();
				}
				else
				{
					// Applies each range with its length delta, in the order it was queued.
					foreach (PendingChange pendingChange in this.pendingInvalidationsList)
						this.layoutCache.InvalidateLayoutsIn(pendingChange.Range, pendingChange.LengthDelta);
				}
			}

			if (this.pendingInvalidationsList.Count > 0)
				this.pendingInvalidationsList.Clear();
		}

		private bool HasPendingInvalidateAll
		{
			get
			{
				// Checking index 0 is enough: InvalidateAll clears the list before adding the
				// marker, and IncludeVisualLineRange adds nothing while the marker is present.
				if (this.pendingInvalidationsList.Count > 0)
					return this.pendingInvalidationsList[0].Range.IsDeleted;
				return false;
			}
		}

		public bool InvalidateAll()
		{
			// Returns false if the marker is already queued, and true when this call queues it.
			if (this.HasPendingInvalidateAll)
				return false;

			this.pendingInvalidationsList.Clear();
			this.pendingInvalidationsList.Add(new PendingChange { Range = TextRange.Deleted });
			return true;
		}

		private bool IncludeVisualLineRange(TextRange affectedRange, int lengthDelta)
		{
			if (this.HasPendingInvalidateAll)
				return false;

			if (this.pendingInvalidationsList.Count > InvalidationListCapacity)
				return this.InvalidateAll();

			// The end offset is widened by one, e.g. a change spanning 10–15 is queued as 10–16.
			this.pendingInvalidationsList.Add(new PendingChange { LengthDelta = lengthDelta, Range = new TextRange(affectedRange.StartOffset, affectedRange.EndOffset + 1) });
			return true;
		}

		public void CommitSnapshot()
		{
			this.EnsureBatchedInvalidationsAreProcessed();
			// The batch is applied first; only then does the pending snapshot become current.
			this.currentSnapshot = this.pendingSnapshot;
		}

		public ITextSnapshot CurrentSnapshot
		{
			get
			{
				return this.currentSnapshot;
			}
		}

		public TextViewLineLayout GetLineLayout(ITextView view, ITagAggregator<IClassificationTag> classificationTagsAggregator, ITagAggregator<IIntraTextSpacerTag> intraTextSpacerTagsAggregator, int charIndex)
		{
			// Returns null until a snapshot has been committed.
			if (this.currentSnapshot == null)
				return null;

			LineLayout lineLayout = this.layoutCache.GetLayoutAt(view, classificationTagsAggregator, intraTextSpacerTagsAggregator, charIndex);
			if (lineLayout == null)
				return null;

			// A cached layout can hold several visual lines; this picks the one containing
			// charIndex.
			return lineLayout.GetLineLayoutAt(charIndex);
		}

		public bool HasPendingSnapshot
		{
			get
			{
				// True only when a pending snapshot exists and differs from the current one.
				if (this.pendingSnapshot != null)
					return this.currentSnapshot != this.pendingSnapshot;
				return false;
			}
		}

		public void RaiseLayoutInvalidated()
		{
			// Queues invalidate-all before notifying listeners.
			this.InvalidateAll();

			if (this.layoutInvalidated != null)
				this.layoutInvalidated(this, EventArgs.Empty);
		}

		public void InvalidateRange(TextSnapshotRange snapshotRange)
		{
			// Ranges from the current document are translated to the current snapshot and queued
			// with a zero delta; a range from any other document invalidates everything.
			if (snapshotRange.Snapshot.Document == this.CurrentSnapshot.Document)
			{
				TextSnapshotRange unprocessedRangeTranslated1 = snapshotRange.TranslateTo(this.CurrentSnapshot, TextRangeTrackingModes.Default);
				TextRange unprocessedRangeTranslated = unprocessedRangeTranslated1.TextRange;
				// The return value is ignored, so listeners are notified even when an
				// invalidate-all marker absorbed this range.
				this.IncludeVisualLineRange(unprocessedRangeTranslated, 0);

				if (this.layoutInvalidated != null)
					this.layoutInvalidated(this, EventArgs.Empty);
			}
			else
				this.RaiseLayoutInvalidated();
		}

		public ITextSnapshot PendingSnapshot
		{
			get
			{
				return this.pendingSnapshot;
			}
		}

		/// <summary>
		/// Measures and arranges the lines that are visible in the view.
		/// </summary>
		public LineLayoutCollection GetVisibleLines(ITextView view, ITagAggregator<IClassificationTag> classificationTagsAggregator, ITagAggregator<IIntraTextSpacerTag> intraTextSpacerTagsAggregator, Size availableSize, TextPosition scrollPosition, bool scrollingTallLines)
		{
			if ((this.currentSnapshot == null) || (view == null) || (view.SyntaxEditor == null) || (view.SyntaxEditor.RenderingCache == null))
				return null;

			// Trims the cache and commits before measuring, so layouts come from the current
			// snapshot with pending invalidations applied.
			this.layoutCache.TrimLayoutCache();
			this.CommitSnapshot();

			Size characterSize = view.SyntaxEditor.RenderingCache.DefaultTextRunProperties.CharacterSize;
			// The estimated line height is the character height plus 2, e.g. 16 gives 18.
			double lineHeight = characterSize.Height + 2.0;
			int length = this.currentSnapshot.Length;
			double availableHeight = 0.0;
			LineLayoutCollection lines = new LineLayoutCollection();
			int scrollOffset = view.PositionToOffset(scrollPosition);
			int offset = scrollOffset;

			// Uses `<=` so that a layout at an offset equal to the document length is still
			// requested.
			while (offset <= length)
			{
				// Requests layouts starting at offset, for the height that is still unfilled.
				IList<LineLayout> lineLayouts = this.layoutCache.GetLayoutsForRange(view, classificationTagsAggregator, intraTextSpacerTagsAggregator, offset, availableSize.Height - availableHeight, lineHeight);
				if (lineLayouts.Count == 0)
					break;

				foreach (LineLayout lineLayout in lineLayouts)
				{
					foreach (TextViewLineLayout existingVisualLine in lineLayout.LineLayouts)
					{
						// Visual lines ending at or before the scroll offset lie above the
						// viewport; e.g. with scrollOffset 120, a line ending at 120 is skipped.
						if (existingVisualLine.EndOffset <= scrollOffset)
							continue;

						lines.Add(existingVisualLine);
						lines.SetFullyVisibleLineCount(lines.FullyVisibleLineCount() + 1);

						// The background and foreground visuals are both placed at the running Y.
						TextViewLineLayout.TextViewLineVisual visualLineVisual = existingVisualLine.VisualBackground;
						if (visualLineVisual != null)
							visualLineVisual.Y = availableHeight;
						visualLineVisual = existingVisualLine.VisualForeground;
						if (visualLineVisual != null)
							visualLineVisual.Y = availableHeight;

						availableHeight += existingVisualLine.Size.Height;
						if (availableHeight >= availableSize.Height)
						{
							// Example: with an available height of 100 and lines of 18, the sixth
							// line brings the total to 108 > 100. That line is not counted as
							// fully visible and is removed unless scrollingTallLines is set. An
							// exact fit at 100 keeps the last line as fully visible.
							if (availableHeight > availableSize.Height)
							{
								// The last line is only partially visible
								lines.SetFullyVisibleLineCount(lines.FullyVisibleLineCount() - 1);
								if (!scrollingTallLines)
									lines.RemoveAt(lines.Count - 1);
							}
							break;
						}
					}

					// The next request starts where this cached layout's text range ends.
					offset = lineLayout.TextRange.EndOffset;
					if (availableHeight >= availableSize.Height)
						break;
				}

				if (availableHeight >= availableSize.Height)
					break;

				// Applies any invalidations queued during this pass before the next request; the
				// list is cleared either way.
				this.EnsureBatchedInvalidationsAreProcessed();
			}

			return lines;
		}

		/// <summary>
		/// Updates the pending snapshot.
		/// </summary>
		/// <param name="snapshot">The <see cref="ITextSnapshot"/> the line collection is associated with.</param>
		/// <param name="sourceChange">The <see cref="ITextChange"/> that created the snapshot.</param>
		/// <remarks>If <paramref name="sourceChange"/> is <c>null</c>, then all layouts will be invalidated, if not null, the affected ranges will be invalidated.</remarks>
		public void UpdateSnapshot(ITextSnapshot snapshot, ITextChange sourceChange)
		{
			// Incremental invalidation happens only when there is a current snapshot, a change,
			// and the same document; every other case invalidates everything.
			if ((this.currentSnapshot != null) && (sourceChange != null) && (this.currentSnapshot.Document == snapshot.Document))
			{
				IList<ITextChangeOperation> operations = sourceChange.Operations;
				int lastIndex = sourceChange.LastTextReplacementOperationIndex;
				// A value of -1 means the change has no text replacement operation, so each
				// operation is queued with its deletion range and length delta; any replacement
				// forces invalidate-all.
				if (lastIndex == -1)
				{
					foreach (ITextChangeOperation operation in operations)
						this.IncludeVisualLineRange(new TextRange(((ITextChangeRangedOperation) operation).StartOffset, ((ITextChangeRangedOperation) operation).DeletionEndOffset), ((ITextChangeRangedOperation) operation).LengthDelta);
				}
				else
					this.InvalidateAll();
			}
			else
				this.InvalidateAll();

			// The snapshot only becomes pending here; currentSnapshot changes on the next
			// CommitSnapshot.
			this.pendingSnapshot = snapshot;
			if (this.snapshotUpdated != null)
				this.snapshotUpdated(this, EventArgs.Empty);
		}

		/// <summary>
		/// A Range equal to TextRange.Deleted marks invalidate-all, and its LengthDelta is unused
		/// in that case.
		/// </summary>
		private struct PendingChange
		{
			internal int LengthDelta;
			internal TextRange Range;
		}
	}
}
