using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using QuaneniaSoftware.Text;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>
	/// Represents a collection of view lines.
	/// </summary>
	public interface IEditorViewLineCollection : IList<IEditorViewLine> {

		/// <summary>
		/// Gets the number of fully visible lines.
		/// </summary>
		/// <value>The number of fully visible lines.</value>
		int FullyVisibleCount { get; }

		/// <summary>
		/// Gets the maximum width in pixels of all the lines.
		/// </summary>
		/// <returns>Maximum width in pixels of all the lines.</value>
		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		double GetMaximumWidth();

		/// <summary>
		/// Gets the snapshot range that covers the entire view using its view snapshot.
		/// </summary>
		/// <value>A range of text in the <see cref="TextSnapshot"/>.</value>
		TextSnapshotRange SnapshotRange { get; }
			
	}

}
