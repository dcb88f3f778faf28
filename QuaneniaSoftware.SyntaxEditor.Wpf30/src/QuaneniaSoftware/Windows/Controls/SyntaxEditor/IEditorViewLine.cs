using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {

	/// <summary>
	/// Represents a text view line.
	/// </summary>
	public interface IEditorViewLine : ITextViewLine {

		/// <summary>
		///		<para>Determines if the specified character index falls within the virtual space.</para>
		/// </summary>
		/// <param name="characterIndex">The zero-based index of a character.</param>
		/// <param name="lineTerminatorsAreVirtual">Determines if line terminators are treated as virtual.</param>
		/// <returns><c>true</c> if the specified character index falls within the virtual space; otherwise, <c>false</c>.</returns>
		bool IsVirtualCharacter(int characterIndex, bool lineTerminatorsAreVirtual);

		/// <summary>
		/// Gets a value indicating whether the line is virtual.
		/// </summary>
		/// <value><c>true</c> if the line is virtual; otherwise, <c>false</c>.</value>
		bool IsVirtualLine { get; }

		/// <summary>
		/// Returns the character index that corresponds to the closest matching character location.
		/// </summary>
		/// <param name="horizontalLocation">The horizontal location to translate.</param>
		/// <param name="algorithm">The algorithm to use to determine the character index using the <c>horizontalLocation</c>.</param>
		/// <returns>The character index that corresponds to the <c>horizontalLocation</c> using the <c>algorithm</c>.</returns>
		int LocationToCharacterIndex(double horizontalLocation, LocationToPositionAlgorithm algorithm);

		/// <summary>
		/// Returns the offset that corresponds to the closest matching character location.
		/// </summary>
		/// <param name="horizontalLocation">The horizontal location to translate.</param>
		/// <param name="algorithm">The algorithm to use to determine the offset using the <c>horizontalLocation</c>.</param>
		/// <returns>The offset that corresponds to the <c>horizontalLocation</c> using the <c>algorithm</c>.</returns>
		int LocationToOffset(double horizontalLocation, LocationToPositionAlgorithm algorithm);

		/// <summary>
		/// Returns the position that corresponds to the closest matching character location.
		/// </summary>
		/// <param name="horizontalLocation">The horizontal location to translate.</param>
		/// <param name="algorithm">The algorithm to use to determine the position using the <c>horizontalLocation</c>.</param>
		/// <returns>The position that corresponds to the <c>horizontalLocation</c> using the <c>algorithm</c>.</returns>
		TextPosition LocationToPosition(double horizontalLocation, LocationToPositionAlgorithm algorithm);

		/// <summary>
		/// Returns the position that corresponds to the closest matching character location.
		/// </summary>
		/// <param name="horizontalLocation">The horizontal location to translate.</param>
		/// <param name="algorithm">The algorithm to use to determine the position using the <c>horizontalLocation</c>.</param>
		/// <param name="forceVirtualSpace">A <see cref="Boolean"/> value indicating if virtual space should be forced.</param>
		/// <returns>The position that corresponds to the <c>horizontalLocation</c> using the <c>algorithm</c>.</returns>
		TextPosition LocationToPosition(double horizontalLocation, LocationToPositionAlgorithm algorithm, bool forceVirtualSpace);

		/// <summary>
		/// Gets the next line or <c>null</c> if no next line exists.
		/// </summary>
		/// <value>The next line or <c>null</c> if no next line exists.</value>
		IEditorViewLine NextLine { get; }
		
		/// <summary>
		/// Gets the previous line or <c>null</c> if no previous line exists.
		/// </summary>
		/// <value>The previous line or <c>null</c> if no previous line exists.</value>
		IEditorViewLine PreviousLine { get; }

		/// <summary>
		/// Gets or sets the tab stop level.
		/// </summary>
		/// <value>The tab stop level.</value>
		/// <remarks>The default value is 1.</remarks>
		int TabStopLevel { get; set; }

		/// <summary>
		/// Gets the parent view.
		/// </summary>
		/// <value>The parent view.</value>
		IEditorView View { get; }
		
	}

}
