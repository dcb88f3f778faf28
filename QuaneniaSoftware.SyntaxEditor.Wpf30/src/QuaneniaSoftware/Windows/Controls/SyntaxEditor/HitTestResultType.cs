namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {

	/// <summary>
	/// Describes the type of <see cref="SyntaxEditor"/> element returned from a hit test.
	/// </summary>
	public enum HitTestResultType {

		/// <summary>
		///		<para>Something else.</para>
		/// </summary>
		Other,

		/// <summary>
		///		<para>A splitter handle.</para>
		///		<para>Result can be cast to a <see cref="Splitter"/>.</para>
		/// </summary>
		Splitter,

		/// <summary>
		///		<para>The view's text area over a character.</para>
		///		<para>Result can be cast to an <see cref="ITextViewMouseHitInfo"/>.</para>
		/// </summary>
		ViewTextAreaOverCharacter,

		/// <summary>
		///		<para>The view's text area over an intra-text spacer.</para>
		///		<para>Result can be cast to an <see cref="ITextViewMouseHitInfo"/>.</para>
		/// </summary>
		ViewTextAreaOverIntraTextSpacer,

		/// <summary>
		///		<para>The view's text area over an empty area following a line.</para>
		///		<para>Result can be cast to an <see cref="ITextViewMouseHitInfo"/>.</para>
		/// </summary>
		ViewTextAreaOverLine,

		/// <summary>
		///		<para>The view's text area.</para>
		///		<para>Result can be cast to an <see cref="ITextViewMouseHitInfo"/>.</para>
		/// </summary>
		ViewTextArea,

		/// <summary>
		///		<para>The view's margin.</para>
		///		<para>Result can be cast to an <see cref="IEditorViewMouseHitInfo"/>.</para>
		/// </summary>
		ViewMargin,

		/// <summary>
		///		<para>The view's scrollbar.</para>
		///		<para>Result can be cast to an <see cref="IEditorViewMouseHitInfo"/>.</para>
		/// </summary>
		ViewScrollBar,

		/// <summary>
		///		<para>The view's scrollbar block.</para>
		///		<para>Result can be cast to an <see cref="IEditorViewMouseHitInfo"/>.</para>
		/// </summary>
		ViewScrollBarBlock,

		/// <summary>
		///		<para>The view's scrollbar splitter.</para>
		///		<para>Result can be cast to an <see cref="IEditorViewMouseHitInfo"/>.</para>
		/// </summary>
		ViewScrollBarSplitter,

		/// <summary>
		///		<para>The view's scrollbar tray.</para>
		///		<para>Result can be cast to an <see cref="IEditorViewMouseHitInfo"/>.</para>
		/// </summary>
		ViewScrollBarTray

	}

}
