using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor;

namespace QuaneniaSoftware.Text.Tagging {

	/// <summary>
	/// Represents a class that provides taggers for a specific text view.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Tagger")]
	public interface ITextViewTaggerProvider {

		/// <summary>
		/// Returns the specified type of text view tagger, creating it if it doesn't already exist.
		/// </summary>
		/// <typeparam name="T">The type of <see cref="ITag"/> the tagger handles.</typeparam>
		/// <param name="view">The <see cref="ITextView"/> that the tagger will be associated with.</param>
		/// <returns>An <see cref="ITagger&lt;T&gt;"/>.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Tagger")]
		[SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
		ITagger<T> GetTagger<T>(ITextView view) where T : ITag;
		
		/// <summary>
		/// Returns a read-only list of unique <see cref="ITag"/> types the <see cref="TaggerProvider"/> handles.
		/// </summary>
		/// <value>
		/// A read-only list of unique <see cref="ITag"/> types the <see cref="TaggerProvider"/> handles.
		/// </value>
		IEnumerable<Type> TagTypes { get; }

	}

}
