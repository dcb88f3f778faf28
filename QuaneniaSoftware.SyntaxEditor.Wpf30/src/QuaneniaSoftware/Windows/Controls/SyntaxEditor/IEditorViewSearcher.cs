using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Searching;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {
	
	/// <summary>
	/// Provides a search engine for a view.
	/// </summary>
	public interface IEditorViewSearcher {

		/// <summary>
		///		<para>Returns the next <see cref="ISearchResultSet"/> that may or may not contain one or more <see cref="SearchResult"/> objects, depending on whether matches were located.</para>
		/// </summary>
		/// <param name="options">The <see cref="IEditorSearchOptions"/> object to use when performing the find operation.</param>
		/// <returns>A reference to the <see cref="ISearchResultSet"/> interface on the <see cref="SearchResultSet"/> that contains the result set.</returns>
		ISearchResultSet FindNext(IEditorSearchOptions options);

		/// <summary>
		///		<para>Returns the next <see cref="ISearchResultSet"/> that may or may not contain one <see cref="SearchResult"/> objects, depending on whether a match was located.</para>
		/// </summary>
		/// <param name="options">The <see cref="IEditorSearchOptions"/> object to use when performing the replace operation.</param>
		/// <returns>A reference to the <see cref="ISearchResultSet"/> interface on the <see cref="SearchResultSet"/> that contains the result set.</returns>
		ISearchResultSet ReplaceNext(IEditorSearchOptions options);

		/// <summary>
		///		<para>Returns the next <see cref="ISearchResultSet"/> that may or may not contain one or more <see cref="SearchResult"/> objects, depending on whether matches were located.</para>
		/// </summary>
		/// <param name="options">The <see cref="IEditorSearchOptions"/> object to use when performing the replace operation.</param>
		/// <returns>A reference to the <see cref="ISearchResultSet"/> interface on the <see cref="SearchResultSet"/> that contains the result set.</returns>
		ISearchResultSet ReplaceAll(IEditorSearchOptions options);
		
	}

}
