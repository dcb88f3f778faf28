#define CODE_ANALYSIS

using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Text.Utility;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation {
    internal class CollapsedRegionManager : System.Object, ICollapsedRegionManager {

        private Int32 _cachedIndex;
        private QuaneniaSoftware.Text.Tagging.ITagAggregator<QuaneniaSoftware.Text.Tagging.ICollapsedRegionTag> _taggerToUse;
        public event System.EventHandler<QuaneniaSoftware.Text.TextSnapshotRangeEventArgs> RegionsChanged;
        private NormalizedTextVersionRangeCollection _normalizedTextVersionRanges = new NormalizedTextVersionRangeCollection();
        private FlagManager _flags = new FlagManager();

        [Flags]
        private enum Flags : Int32 {
            None = 0x00,
            Attached = 0x01
        }

        private class FlagManager {
            private Flags _flags;
            internal Boolean IsSet(Flags flag) {
                return (this._flags & flag) == flag;
            }
            internal void SetFlag(Flags flag, Boolean value) {
                if (value) this._flags = this._flags | flag;
                else this._flags = this._flags & (~flag);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public CollapsedRegionManager(ITextView view) {
            if (view == null) throw new System.ArgumentNullException(nameof(view));
            this.View = view;
            this._flags.SetFlag(Flags.Attached, true);
            this._taggerToUse = view.CreateTagAggregator<QuaneniaSoftware.Text.Tagging.ICollapsedRegionTag>();
            this._taggerToUse.TagsChanged += this.OnTextViewTaggerTagsChanged;
            view.SyntaxEditor.DocumentChanged += this.OnTextViewLoaded;
            view.SyntaxEditor.DocumentTextChanged += this.OnTaggerTextChanged;
            this.ProcessCollapsedRegions(view.CurrentSnapshot.SnapshotRange);
        }

        private void OnTextViewLoaded(System.Object sender, EditorDocumentChangedEventArgs e) {
            this._normalizedTextVersionRanges.Clear();
            if (e.NewValue == null) return;
            this.ProcessCollapsedRegions(((QuaneniaSoftware.Text.ITextDocument)e.NewValue).CurrentSnapshot.SnapshotRange);
        }
        private void OnTaggerTextChanged(System.Object sender, EditorSnapshotChangedEventArgs e) => this.ProcessCollapsedRegions(e.ChangedSnapshotRange);
        private void OnTextViewTaggerTagsChanged(System.Object sender, QuaneniaSoftware.Text.Tagging.TagsChangedEventArgs e) => this.ProcessCollapsedRegions(e.SnapshotRange);
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void OnVisualLoaded(System.Object sender, System.Windows.RoutedEventArgs e) => this.Detach();

        /// <summary>
        /// Processes collapsed regions.
        /// </summary>
        /// <param name="snapshotRange">An <see cref="T:QuaneniaSoftware.Text.TextSnapshotRange" /> specifying the range in which collapsed regions should be processed.</param>
        private void ProcessCollapsedRegions(TextSnapshotRange snapshotRange) {
            lock (this._normalizedTextVersionRanges) {
                // Collect all collapsed regions that intersect the snapshotRange
                var regionTagSnapshotRanges = this._taggerToUse.GetTags(new NormalizedTextSnapshotRangeCollection(new[] { snapshotRange }), this.View);
                var regions = new List<TextSnapshotRange>();
                if (regionTagSnapshotRanges != null) {
                    foreach (var regionTagRange in regionTagSnapshotRanges) {
                        var range = regionTagRange.SnapshotRange;
                        if (!range.IsZeroLength)
                            regions.Add(regionTagRange.SnapshotRange);
                    }
                }

                var collapsedRegions = new NormalizedTextSnapshotRangeCollection(regions, false);
                var affectedRange = this._normalizedTextVersionRanges.Merge(snapshotRange, collapsedRegions);
                if (!affectedRange.IsDeleted)
                    this.OnRegionsChanged(new QuaneniaSoftware.Text.TextSnapshotRangeEventArgs(affectedRange));
            }
        }

        /// <summary>Detaches the instance from its view.</summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public void Detach() {
            if (!this._flags.IsSet(Flags.Attached))
                return;
            this._flags.SetFlag(Flags.Attached, false);
            this.UnhookEvents();
        }

        /// <summary>Returns the collapsed range that contains the specified <see cref="T:QuaneniaSoftware.Text.TextSnapshotOffset" />.</summary>
        /// <param name="snapshotOffset">The <see cref="T:QuaneniaSoftware.Text.TextSnapshotOffset" /> that is contained in the collapsed range to return.</param>
        /// <returns>A <see cref="T:QuaneniaSoftware.Text.TextSnapshotRange" />, or <b>TextSnapshotRange.Deleted</b> if the specified <see cref="T:QuaneniaSoftware.Text.TextSnapshotOffset" /> is not in a collapsed range.</returns>
        public QuaneniaSoftware.Text.TextSnapshotRange GetCollapsedRange(QuaneniaSoftware.Text.TextSnapshotOffset snapshotOffset) {
            Int32 nIndex;
            QuaneniaSoftware.Text.TextSnapshotRange snapshotRange;
            lock (this._normalizedTextVersionRanges) {
                if (!this._flags.IsSet(Flags.Attached))
                    return QuaneniaSoftware.Text.TextSnapshotRange.Deleted;
                if (this._normalizedTextVersionRanges.Count <= 0)
                    return QuaneniaSoftware.Text.TextSnapshotRange.Deleted;
                // If the specified text is in the range of the one from a previously cached region, return that region immediately
                if (this._normalizedTextVersionRanges.Count > 0 && this._cachedIndex >= 0 && this._cachedIndex < this._normalizedTextVersionRanges.Count) {
                    var cachedRange = _normalizedTextVersionRanges[this._cachedIndex].Translate(snapshotOffset.Snapshot);
                    if (cachedRange.Contains(snapshotOffset.Offset))
                        return cachedRange;
                }
                // Otherwise, find the region and cache it
                nIndex = this._normalizedTextVersionRanges.BinarySearch(snapshotOffset);
                if (nIndex < 0)
                    return QuaneniaSoftware.Text.TextSnapshotRange.Deleted;

                this._cachedIndex = nIndex;
                snapshotRange = this._normalizedTextVersionRanges[this._cachedIndex].Translate(snapshotOffset.Snapshot);
            }
            return snapshotRange;
        }
        /// <summary>Returns the collapsed ranges that contains a portion of the specified <see cref="T:QuaneniaSoftware.Text.TextSnapshotRange" />.</summary>
        /// <param name="snapshotRange">The <see cref="T:QuaneniaSoftware.Text.TextSnapshotRange" /> that contains the collapsed region portions to return.</param>
        /// <returns>A <see cref="T:QuaneniaSoftware.Text.NormalizedTextSnapshotRangeCollection" />, or <b>null</b> if there are no collapsed ranges contained by the specified <see cref="T:QuaneniaSoftware.Text.TextSnapshotRange" />.</returns>
        public QuaneniaSoftware.Text.NormalizedTextSnapshotRangeCollection GetCollapsedRanges(QuaneniaSoftware.Text.TextSnapshotRange snapshotRange) {
            lock (this._normalizedTextVersionRanges) {
                if (!this._flags.IsSet(Flags.Attached))
                    return null;
                if (this._normalizedTextVersionRanges.Count <= 0)
                    return null;

                // Find the collapsed region that overlaps the start offset, or the first one with a higher offset
                Int32 iStartVersionRangeIndex = this._normalizedTextVersionRanges.BinarySearch(
                    new QuaneniaSoftware.Text.TextSnapshotOffset(snapshotRange.Snapshot, snapshotRange.StartOffset));
                // Binary search returns the bitwise complement of the index of the next element larger than the value if exact match not found
                if (iStartVersionRangeIndex < 0)
                    iStartVersionRangeIndex = ~iStartVersionRangeIndex;

                // Collect the results
                List<QuaneniaSoftware.Text.TextSnapshotRange> snapshotRangeList = null;
                for (var regionIndex = iStartVersionRangeIndex; regionIndex < this._normalizedTextVersionRanges.Count; regionIndex++) {
                    var regionSnapshotRange = this._normalizedTextVersionRanges[regionIndex].Translate(snapshotRange.Snapshot);
                    if (regionSnapshotRange.IsDeleted) continue;
                    if (!regionSnapshotRange.OverlapsWith(snapshotRange)) break;

                    if (snapshotRangeList == null)
                        snapshotRangeList = new List<QuaneniaSoftware.Text.TextSnapshotRange>();
                    snapshotRangeList.Add(regionSnapshotRange);
                }

                if (snapshotRangeList == null) return null;
                return new QuaneniaSoftware.Text.NormalizedTextSnapshotRangeCollection(snapshotRangeList, false);
            }
        }

        /// <summary>Unhooks the event handlers and releases the tag aggregator.</summary>
        protected virtual void UnhookEvents() {
            this.View.SyntaxEditor.DocumentTextChanged -= this.OnTaggerTextChanged;
            this.View.SyntaxEditor.DocumentChanged -= this.OnTextViewLoaded;
            this._taggerToUse.TagsChanged -= this.OnTextViewTaggerTagsChanged;
            this._taggerToUse.Dispose();
        }

        /// <summary>
        /// Raises the <see cref="RegionsChanged" /> event.
        /// </summary>
        /// <param name="e">A <see cref="TextSnapshotRangeEventArgs" /> that contains event data.</param>
        protected virtual void OnRegionsChanged(TextSnapshotRangeEventArgs e) {
            this.RegionsChanged?.Invoke(this, e);
        }

        /// <summary>Gets or sets the <see cref="ITextView" /> that owns this collapsed region manager.</summary>
        /// <value>The <see cref="ITextView" /> object that owns this collapsed region manager.</value>
        public ITextView View {
            get;
            private set;
        }


        public class NormalizedTextVersionRangeCollection {
            private const TextRangeTrackingModes RegionTrackingModes = TextRangeTrackingModes.DeleteWhenZeroLength | TextRangeTrackingModes.DeleteWhenEdgeDeleted;

            private List<QuaneniaSoftware.Text.ITextVersionRange> _ranges = new List<QuaneniaSoftware.Text.ITextVersionRange>();

            /// <summary>
            /// Returns the index of the range that contains the specified <see cref="TextSnapshotOffset" />, or the bitwise complement of the index of the next element that is larger than item or, if there is no larger element, the bitwise complement of the <see cref="Count" /> of the collection.
            /// </summary>
            /// <param name="snapshotOffset">The <see cref="TextSnapshotOffset" /> that is in the range whose index is to be returned.</param>
            /// <returns>The index of the range that contains the specified <see cref="TextSnapshotOffset" />, or the bitwise complement of the index of the next element that is larger than item or, if there is no larger element, the bitwise complement of the <see cref="Count" /> of the collection.</returns>
            /// <remarks>
            /// The method returns -1 if the <see cref="Count" /> is 0. Ranges that have been deleted are removed
            /// while searching.
            /// </remarks>
            public Int32 BinarySearch(TextSnapshotOffset snapshotOffset) {
                var lo = 0;
                var hi = this._ranges.Count - 1;

                while (lo <= hi) {
                    var index = (lo + hi) / 2;
                    var range = this._ranges[index].Translate(snapshotOffset.Snapshot);

                    if (range.IsDeleted) {
                        this._ranges.RemoveAt(index);
                        hi--;
                    }
                    else if (range.Contains(snapshotOffset.Offset)) {
                        return index;
                    }
                    else {
                        if (range.EndOffset <= snapshotOffset.Offset)
                            lo = index + 1;
                        else
                            hi = index - 1;
                    }
                }

                if (hi < 0) return -1;

                var indexRange = this._ranges[hi].Translate(snapshotOffset.Snapshot);
                if (indexRange.EndOffset > snapshotOffset.Offset)
                    return ~hi;

                return ~(hi + 1);
            }

            /// <summary>
            /// Gets the count of version ranges.
            /// </summary>
            /// <value>The count of version ranges.</value>
            public Int32 Count => this._ranges.Count;
            /// <summary>
            /// Replaces the ranges within the specified changed snapshot range with the specified snapshot ranges.
            /// </summary>
            /// <param name="changedSnapshotRange">The changed snapshot range.</param>
            /// <param name="snapshotRangesToAdd">The snapshot ranges to add.</param>
            /// <returns>
            /// The a snapshot range that defines the portion of the document containing collapsed regions that were affected by the change,
            /// or <b>TextSnapshotRange.Deleted</b> if no region was affected.
            /// </returns>
            public TextSnapshotRange Merge(TextSnapshotRange changedSnapshotRange, NormalizedTextSnapshotRangeCollection snapshotRangesToAdd) {
                var changeSnapshot = changedSnapshotRange.Snapshot;

                // Extend the changed range so that it covers all of the ranges to add
                Int32 startOffset = changedSnapshotRange.StartOffset;
                Int32 endOffset = changedSnapshotRange.EndOffset;
                if (snapshotRangesToAdd.Count > 0) {
                    startOffset = Math.Min(startOffset, snapshotRangesToAdd[0].StartOffset);
                    endOffset = Math.Max(endOffset, snapshotRangesToAdd[snapshotRangesToAdd.Count - 1].EndOffset);
                }
                changedSnapshotRange = new TextSnapshotRange(changeSnapshot, startOffset, endOffset);

                Int32 combinedOffset1 = Int32.MaxValue, combinedOffset2 = 0;
                var rangeIndex = this.BinarySearch(new TextSnapshotOffset(changeSnapshot, changedSnapshotRange.StartOffset));
                if (rangeIndex < 0) rangeIndex = ~rangeIndex;
                var addIndex = 0;

                // Compare the existing ranges with the ranges to add
                while (rangeIndex < this._ranges.Count && addIndex < snapshotRangesToAdd.Count) {
                    var existingRange = this._ranges[rangeIndex].Translate(changeSnapshot);
                    var rangeToAdd = snapshotRangesToAdd[addIndex];

                    if (existingRange.IsDeleted) {
                        this._ranges.RemoveAt(rangeIndex);
                        continue;
                    }
                    if (existingRange.StartOffset >= changedSnapshotRange.EndOffset)
                        break;

                    if (existingRange.StartOffset == rangeToAdd.StartOffset) {
                        if (existingRange.EndOffset == rangeToAdd.EndOffset) {
                            // The region is unchanged
                            rangeIndex++;
                            addIndex++;
                        }
                        else {
                            // The region end moved
                            combinedOffset1 = Math.Min(combinedOffset1, Math.Min(existingRange.EndOffset, rangeToAdd.EndOffset));
                            combinedOffset2 = Math.Max(combinedOffset2, Math.Max(existingRange.EndOffset, rangeToAdd.EndOffset));
                            this._ranges.RemoveAt(rangeIndex);
                        }
                    }
                    else if (existingRange.StartOffset >= rangeToAdd.EndOffset) {
                        // Insert the new range before the existing one
                        combinedOffset1 = Math.Min(combinedOffset1, rangeToAdd.StartOffset);
                        combinedOffset2 = Math.Max(combinedOffset2, rangeToAdd.EndOffset);
                        addIndex++;
                        this._ranges.Insert(rangeIndex++, rangeToAdd.ToVersionRange(RegionTrackingModes));
                    }
                    else {
                        // Remove the existing range
                        combinedOffset1 = Math.Min(combinedOffset1, existingRange.StartOffset);
                        combinedOffset2 = Math.Max(combinedOffset2, existingRange.EndOffset);
                        this._ranges.RemoveAt(rangeIndex);
                    }
                }

                // Remove the remaining existing ranges within the changed range
                while (rangeIndex < this._ranges.Count) {
                    var existingRange = this._ranges[rangeIndex].Translate(changeSnapshot);
                    if (!existingRange.IsDeleted) {
                        if (existingRange.StartOffset >= changedSnapshotRange.EndOffset)
                            break;
                        combinedOffset1 = Math.Min(combinedOffset1, existingRange.StartOffset);
                        combinedOffset2 = Math.Max(combinedOffset2, existingRange.EndOffset);
                    }
                    this._ranges.RemoveAt(rangeIndex);
                }

                // Insert the remaining ranges to add
                for (; addIndex < snapshotRangesToAdd.Count; addIndex++) {
                    var rangeToAdd = snapshotRangesToAdd[addIndex];
                    combinedOffset1 = Math.Min(combinedOffset1, rangeToAdd.StartOffset);
                    combinedOffset2 = Math.Max(combinedOffset2, rangeToAdd.EndOffset);
                    this._ranges.Insert(rangeIndex++, rangeToAdd.ToVersionRange(RegionTrackingModes));
                }

                if (combinedOffset1 == Int32.MaxValue)
                    return TextSnapshotRange.Deleted;

                return new TextSnapshotRange(changeSnapshot, combinedOffset1, combinedOffset2);
            }
            public void Clear() => this._ranges.Clear();

            public QuaneniaSoftware.Text.ITextVersionRange this[Int32 index] => this._ranges[index];
        }
    }
    internal class TextViewLayerStack : Canvas {
        private List<ITextViewLayer> _layers = new List<ITextViewLayer>();
        public TextViewLayerStack() => this.Background = (Brush)DispatcherHelper.CreateSolidBrush(Colors.Transparent);
        internal void UpdateSnapshot(ITextSnapshot currentSnapshot) {
            foreach (var layer in this._layers) {
                (layer as SnapshotLayer)?.ProcessEditorSnapshotChanged(currentSnapshot);
            }
        }

        public void AddLayer(ITextViewLayer layer) {
            if (layer == null)
                throw new ArgumentNullException(nameof(layer));

            this._layers.Add(layer);
            var layersArray = OrderableHelper.Sort(this._layers.ToArray());
            Array.Reverse(layersArray);

            this._layers.Clear();
            this._layers.AddRange(layersArray);
            this.Children.Clear();
            foreach (var layer1 in this._layers)
                this.Children.Add(layer1.VisualElement);
        }
        public ITextViewLayer FindLayerByKey(String key) {
            foreach (var layer in this._layers) {
                if (layer.Key == key)
                    return layer;
            }

            return null;
        }
    }
}
