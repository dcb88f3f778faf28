// Stand-in for the vendor text model's tagging (QuaneniaSoftware.Text.Tagging): tags over ranges of a snapshot,
// taggers that hand them out, and aggregators that gather the tags of several taggers.
using System;
using System.Collections.Generic;
using QuaneniaSoftware.Text.Utility;

namespace QuaneniaSoftware.Text.Tagging {

	/// <summary>Data attached to a range of text.</summary>
	public interface ITag {
	}

	/// <summary>A tag that gives its range a classification.</summary>
	public interface IClassificationTag : ITag {
		IClassificationType ClassificationType { get; }
	}

	/// <summary>A tag that marks a token of a language; a token tag also classifies its range.</summary>
	public interface ITokenTag : IClassificationTag {
	}

	/// <summary>A tag that marks a collapsed (outlined) region and the text shown in its place.</summary>
	public interface ICollapsedRegionTag : ITag {
		string PlaceholderText { get; }
	}

	/// <summary>A tag and the snapshot range it covers.</summary>
	public class TagSnapshotRange<T> where T : ITag {

		public TagSnapshotRange(TextSnapshotRange snapshotRange, T tag) {
			SnapshotRange = snapshotRange;
			Tag = tag;
		}

		public TextSnapshotRange SnapshotRange { get; private set; }

		public T Tag { get; private set; }
	}

	/// <summary>Event data naming the range whose tags changed.</summary>
	public class TagsChangedEventArgs : EventArgs {

		public TagsChangedEventArgs(TextSnapshotRange snapshotRange) {
			SnapshotRange = snapshotRange;
		}

		public TextSnapshotRange SnapshotRange { get; private set; }
	}

	/// <summary>Hands out the tags of type <typeparamref name="T"/> for ranges of a snapshot.</summary>
	public interface ITagger<T> where T : ITag {
		event EventHandler<TagsChangedEventArgs> TagsChanged;
		IEnumerable<TagSnapshotRange<T>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter);
	}

	/// <summary>Gathers the tags of type <typeparamref name="T"/> of several taggers.</summary>
	public interface ITagAggregator<T> : ITagger<T>, IDisposable where T : ITag {
	}

	/// <summary>A language service that hands out the taggers of a document.</summary>
	public interface ICodeDocumentTaggerProvider {
		IEnumerable<Type> TagTypes { get; }
		ITagger<T> GetTagger<T>(ICodeDocument document) where T : ITag;
	}

	/// <summary>
	/// Gathers the tags of the taggers that the document's language hands out (through its
	/// <see cref="ICodeDocumentTaggerProvider"/> services) and those a derived class adds.
	/// </summary>
	public abstract class TagAggregatorBase<T> : DisposableObject, ITagAggregator<T> where T : ITag {

		private ICodeDocument document;
		private IList<ITagger<T>> taggers = new List<ITagger<T>>();

		public event EventHandler<TagsChangedEventArgs> TagsChanged;

		protected ICodeDocument Document {
			get { return document; }
		}

		/// <summary>Starts following the language changes of <paramref name="document"/>.</summary>
		protected void AttachDocument(ICodeDocument document) {
			DetachDocument();
			this.document = document;
			if (document != null)
				document.LanguageChanged += OnDocumentLanguageChanged;
		}

		protected void DetachDocument() {
			if (document != null)
				document.LanguageChanged -= OnDocumentLanguageChanged;
			document = null;
		}

		/// <summary>Gathers the taggers again and reports that all tags may have changed.</summary>
		protected void Refresh() {
			foreach (ITagger<T> tagger in taggers)
				tagger.TagsChanged -= OnTaggerTagsChanged;
			taggers = GetTaggers() ?? new List<ITagger<T>>();
			foreach (ITagger<T> tagger in taggers)
				tagger.TagsChanged += OnTaggerTagsChanged;
			if (document != null) {
				ITextSnapshot snapshot = document.CurrentSnapshot;
				OnTagsChanged(new TagsChangedEventArgs(new TextSnapshotRange(snapshot, 0, snapshot.Length)));
			}
		}

		/// <summary>Returns the taggers whose tags are gathered.</summary>
		protected virtual IList<ITagger<T>> GetTaggers() {
			List<ITagger<T>> result = new List<ITagger<T>>();
			if (document != null && document.Language != null) {
				foreach (ICodeDocumentTaggerProvider provider in document.Language.GetServices<ICodeDocumentTaggerProvider>()) {
					if (provider.TagTypes == null)
						continue;
					foreach (Type tagType in provider.TagTypes) {
						if (typeof(T).IsAssignableFrom(tagType)) {
							ITagger<T> tagger = provider.GetTagger<T>(document);
							if (tagger != null)
								result.Add(tagger);
							break;
						}
					}
				}
			}
			return result;
		}

		public IEnumerable<TagSnapshotRange<T>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter) {
			List<TagSnapshotRange<T>> result = new List<TagSnapshotRange<T>>();
			foreach (ITagger<T> tagger in taggers) {
				IEnumerable<TagSnapshotRange<T>> tags = tagger.GetTags(snapshotRanges, parameter);
				if (tags != null)
					result.AddRange(tags);
			}
			result.Sort(delegate(TagSnapshotRange<T> x, TagSnapshotRange<T> y) { return x.SnapshotRange.StartOffset.CompareTo(y.SnapshotRange.StartOffset); });
			return result;
		}

		protected virtual void OnTagsChanged(TagsChangedEventArgs e) {
			EventHandler<TagsChangedEventArgs> handler = TagsChanged;
			if (handler != null)
				handler(this, e);
		}

		private void OnTaggerTagsChanged(object sender, TagsChangedEventArgs e) {
			OnTagsChanged(e);
		}

		private void OnDocumentLanguageChanged(object sender, EventArgs e) {
			Refresh();
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				foreach (ITagger<T> tagger in taggers)
					tagger.TagsChanged -= OnTaggerTagsChanged;
				taggers = new List<ITagger<T>>();
				DetachDocument();
			}
			base.Dispose(disposing);
		}
	}
}
