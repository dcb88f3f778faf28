using System.Diagnostics.CodeAnalysis;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {

	/// <summary>
	/// Describes the placement of an editor view within a split layout.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
	public enum EditorViewPlacement {

		/// <summary>
		/// The default view.
		/// </summary>
		Default = 1,

		/// <summary>
		/// The lower view.
		/// </summary>
		Lower = 1,

		/// <summary>
		/// The upper view.
		/// </summary>
		Upper = 2,

		/// <summary>
		/// The right view.
		/// </summary>
		Right = 1,

		/// <summary>
		/// The left view.
		/// </summary>
		Left = 3,

		/// <summary>
		/// The lower right view.
		/// </summary>
		LowerRight = 1,

		/// <summary>
		/// The upper right view.
		/// </summary>
		UpperRight = 2,

		/// <summary>
		/// The lower left view.
		/// </summary>
		LowerLeft = 3,

		/// <summary>
		/// The upper left view.
		/// </summary>
		UpperLeft = 4,

		// The names of the same views in another version (automation peer): 1 to 4.
		TopLeft = 1,
		TopRight = 2,
		BottomLeft = 3,
		BottomRight = 4

	}

}
