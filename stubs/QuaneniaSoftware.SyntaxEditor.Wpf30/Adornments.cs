// Stand-in for the syntax editor core's adornments (QuaneniaSoftware.Windows.Controls.SyntaxEditor.Adornments,
// .Implementation): the layers of a text view that hold adornment visuals, the layer definitions of the editor's own
// layers, and the base of the managers that draw one adornment per tag of a visible line.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Text.Utility;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Adornments {

	/// <summary>Draws adornments on a text view.</summary>
	public interface IAdornmentManager {
		ITextView View { get; }
	}

	/// <summary>Creates the adornment manager of a view.</summary>
	public interface IAdornmentManagerProvider {
		IAdornmentManager GetAdornmentManager(ITextView view);
	}

	/// <summary>A layer of a text view that holds adornment visuals.</summary>
	public interface IAdornmentLayer {
		AdornmentLayerDefinition Definition { get; }
		ITextView View { get; }
		void AddAdornment(UIElement element, Point location, object tag, Action<UIElement> removedCallback);
		void AddAdornment(UIElement element, Point location, ITextViewLine viewLine, TextSnapshotRange snapshotRange, TextRangeTrackingModes trackingModes, Action<UIElement> removedCallback);
		IEnumerable<UIElement> FindAdornments(object tag);
		void RemoveAdornments(IEnumerable<UIElement> elements);
		void RemoveAllAdornments();
	}

	/// <summary>The definitions of the editor's own adornment layers.</summary>
	public static class AdornmentLayerDefinitions {
		public static readonly AdornmentLayerDefinition Highlight = new AdornmentLayerDefinition("Highlight");
		public static readonly AdornmentLayerDefinition Selection = new AdornmentLayerDefinition("Selection", new Ordering("Highlight", OrderPlacement.After));
		public static readonly AdornmentLayerDefinition Squiggle = new AdornmentLayerDefinition("Squiggle", new Ordering("Selection", OrderPlacement.After));
		public static readonly AdornmentLayerDefinition TextForeground = new AdornmentLayerDefinition("TextForeground", new Ordering("Squiggle", OrderPlacement.After));
	}

	/// <summary>A canvas layer of a text view that holds adornments at locations of its text area.</summary>
	internal sealed class AdornmentLayer : Canvas, IAdornmentLayer, ITextViewLayer {

		private sealed class Entry {
			internal UIElement Element;
			internal object Tag;
			internal Action<UIElement> RemovedCallback;
		}

		private readonly List<Entry> entries = new List<Entry>();

		internal AdornmentLayer(ITextView view, AdornmentLayerDefinition definition) {
			View = view;
			Definition = definition;
			IsHitTestVisible = false;
		}

		public AdornmentLayerDefinition Definition { get; private set; }

		public ITextView View { get; private set; }

		public string Key {
			get { return Definition.Key; }
		}

		public IEnumerable<Ordering> Orderings {
			get { return Definition.Orderings; }
		}

		public FrameworkElement VisualElement {
			get { return this; }
		}

		public void AddAdornment(UIElement element, Point location, object tag, Action<UIElement> removedCallback) {
			if (element == null) throw new ArgumentNullException("element");
			Canvas.SetLeft(element, location.X);
			Canvas.SetTop(element, location.Y);
			Children.Add(element);
			entries.Add(new Entry { Element = element, Tag = tag, RemovedCallback = removedCallback });
		}

		public void AddAdornment(UIElement element, Point location, ITextViewLine viewLine, TextSnapshotRange snapshotRange, TextRangeTrackingModes trackingModes, Action<UIElement> removedCallback) {
			AddAdornment(element, location, (object)snapshotRange, removedCallback);
		}

		public IEnumerable<UIElement> FindAdornments(object tag) {
			List<UIElement> result = new List<UIElement>();
			foreach (Entry entry in entries) {
				if (Equals(entry.Tag, tag))
					result.Add(entry.Element);
			}
			return result;
		}

		public void RemoveAdornments(IEnumerable<UIElement> elements) {
			if (elements == null)
				return;
			foreach (UIElement element in new List<UIElement>(elements)) {
				for (int index = entries.Count - 1; index >= 0; index--) {
					if (entries[index].Element == element) {
						Entry entry = entries[index];
						entries.RemoveAt(index);
						Children.Remove(element);
						if (entry.RemovedCallback != null)
							entry.RemovedCallback(element);
					}
				}
			}
		}

		public void RemoveAllAdornments() {
			List<UIElement> elements = new List<UIElement>();
			foreach (Entry entry in entries)
				elements.Add(entry.Element);
			RemoveAdornments(elements);
		}
	}
}

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation {

	/// <summary>
	/// Draws one adornment for each tag of type <typeparamref name="TTag"/> in the visible lines of a view, and draws them
	/// again after each layout of the text area.
	/// </summary>
	public abstract class DecorationAdornmentManagerBase<TView, TTag> : AdornmentManagerBase<TView>
		where TView : ITextView
		where TTag : ITag {

		private ITagAggregator<TTag> tagAggregator;

		protected DecorationAdornmentManagerBase(TView view, AdornmentLayerDefinition layerDefinition, bool isForLanguage)
			: base(view, layerDefinition, isForLanguage) {
			tagAggregator = view.CreateTagAggregator<TTag>();
			tagAggregator.TagsChanged += OnTagsChanged;
			view.TextAreaLayout += OnViewTextAreaLayout;
			view.Closed += OnViewClosed;
		}

		/// <summary>Adds the adornment of one tag.</summary>
		protected abstract void AddAdornment(ITextViewLine viewLine, TagSnapshotRange<TTag> tagRange, TextBounds bounds);

		private void OnTagsChanged(object sender, TagsChangedEventArgs e) {
			Redraw();
		}

		private void OnViewTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs e) {
			Redraw();
		}

		private void OnViewClosed(object sender, RoutedEventArgs e) {
			View.TextAreaLayout -= OnViewTextAreaLayout;
			View.Closed -= OnViewClosed;
			if (tagAggregator != null) {
				tagAggregator.TagsChanged -= OnTagsChanged;
				tagAggregator.Dispose();
				tagAggregator = null;
			}
		}

		/// <summary>Removes all adornments and adds those of the tags in the visible lines.</summary>
		protected void Redraw() {
			AdornmentLayer.RemoveAllAdornments();
			if (tagAggregator == null)
				return;
			ITextSnapshot snapshot = View.CurrentSnapshot;
			foreach (ITextViewLine viewLine in View.VisibleViewLines) {
				TextSnapshotRange lineRange = new TextSnapshotRange(snapshot, viewLine.TextRange);
				IEnumerable<TagSnapshotRange<TTag>> tags = tagAggregator.GetTags(new NormalizedTextSnapshotRangeCollection(lineRange), null);
				if (tags == null)
					continue;
				foreach (TagSnapshotRange<TTag> tagRange in tags) {
					TextRange range = tagRange.SnapshotRange.TranslateTo(snapshot, TextRangeTrackingModes.Default).TextRange;
					TextRange visible = TextRange.Intersect(range, viewLine.TextRange);
					if (visible.IsDeleted)
						continue;
					foreach (TextBounds bounds in viewLine.GetTextBounds(visible))
						AddAdornment(viewLine, tagRange, bounds);
				}
			}
		}
	}
}
