namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {

	/// <summary>Specifies the range over which a search operation should be applied.</summary>
	public enum EditorSearchScope {

		/// <summary>
		///		<para>Specifies that the full contents of the document.</para>
		/// </summary>
		Document,
		
		/// <summary>
		///		<para>Specifies that only the selected text.</para>
		/// </summary>
		Selection
		
	}

}
