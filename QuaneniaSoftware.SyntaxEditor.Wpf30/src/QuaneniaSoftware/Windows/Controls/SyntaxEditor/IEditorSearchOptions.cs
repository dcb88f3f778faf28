using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Searching;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>
	/// Represents a class that defines options for a search operation to be performed as an extension to QuaneniaSoftware.Text.
	/// </summary>
	public interface IEditorSearchOptions : ISearchOptions {

		/// <summary>
		///		<para>Gets or sets the <see cref="QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditorSearchScope"/> that indicates over what range the search operation should be performed.</para>
		/// </summary>
		/// <value>
		///		<para>A <see cref="QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditorSearchScope"/> value that indicates over what range the search operation should be performed.</para>
		///		<para>The default value is <see cref="QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditorSearchScope.Document"/>.</para>
		/// </value>
		EditorSearchScope Scope { get; set; }
		
	}

}
