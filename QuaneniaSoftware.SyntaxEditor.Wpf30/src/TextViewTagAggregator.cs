using System;
using System.Collections.Generic;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor;

/// <summary>
/// Aggregates tags for a text view from the document and the view's tagger providers.
/// </summary>
/// <typeparam name="T">The type of tag.</typeparam>
internal class TextViewTagAggregator<T> : TagAggregatorBase<T> where T : ITag {

	private ITextView view;

	/// <summary>
	/// Initializes a new instance of the <see cref="TextViewTagAggregator{T}"/> class.
	/// </summary>
	/// <param name="view">The text view.</param>
	public TextViewTagAggregator(ITextView view) {
		if (view == null) throw new ArgumentNullException("");

		this.view = view;
		view.SyntaxEditor.DocumentChanged += new EventHandler<EditorDocumentChangedEventArgs>(OnSyntaxEditorDocumentChanged);
		if (view.SyntaxEditor.Document != null)
			this.AttachDocument((ICodeDocument)view.SyntaxEditor.Document);

		this.Refresh();
	}

	private void RaiseTagsChanged(TagsChangedEventArgs e) {
		base.OnTagsChanged(e);
	}

	private void OnSyntaxEditorDocumentChanged(object sender, EditorDocumentChangedEventArgs e) {
		this.DetachDocument();
		if (e.NewValue != null)
			this.AttachDocument((ICodeDocument)e.NewValue);

		this.Refresh();
	}

	/// <summary>
	/// Releases resources.
	/// </summary>
	/// <param name="disposing"><c>true</c> when disposing managed resources.</param>
	protected override void Dispose(bool disposing) {
		base.Dispose(disposing);
		if (!disposing)
			return;
		if (this.IsDisposed)
			return;
		if (view == null)
			return;

		if (view.SyntaxEditor != null)
			view.SyntaxEditor.DocumentChanged -= new EventHandler<EditorDocumentChangedEventArgs>(OnSyntaxEditorDocumentChanged);
		view = null;
	}

	/// <summary>
	/// Returns the taggers, including those of the view's tagger providers.
	/// </summary>
	/// <returns>The list of taggers.</returns>
	protected override IList<ITagger<T>> GetTaggers() {
		IList<ITagger<T>> taggers = base.GetTaggers();
		if ((view != null) && (view.SyntaxEditor != null)) {
			IList<ITextViewTaggerProvider> providers = view.SyntaxEditor.GetServices<ITextViewTaggerProvider>();
			if (providers != null) {
				foreach (ITextViewTaggerProvider provider in providers) {
					IEnumerable<Type> tagTypes = provider.TagTypes;
					if (tagTypes == null)
						continue;

					foreach (Type tagType in tagTypes) {
						if (tagType == typeof(T)) {
							ITagger<T> tagger = provider.GetTagger<T>(view);
							if (tagger != null)
								taggers.Add(tagger);
							break;
						}
					}
				}
			}
		}
		return taggers;
	}

	/// <summary>
	/// Raises the tags changed notification on the view's dispatcher.
	/// </summary>
	/// <param name="e">The event data.</param>
	protected override void OnTagsChanged(TagsChangedEventArgs e) {
		if (view != null) {
			DispatcherHelper.InvokeOnDispatcher<object>(view.SyntaxEditor, state => this.RaiseTagsChanged(e), null);
			return;
		}
		base.OnTagsChanged(e);
	}
}
