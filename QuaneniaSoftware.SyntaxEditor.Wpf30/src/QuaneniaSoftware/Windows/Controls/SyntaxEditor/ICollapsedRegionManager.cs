using QuaneniaSoftware.Text;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {
	
	/// <summary>
	/// Represents a class that manages regions (intervals) of collapsed text. 
	/// </summary>
	public interface ICollapsedRegionManager {

		/// <summary>
		/// Returns the collapsed snapshot range for the offset, if it's located in a collapsed region.
		/// </summary>
		/// <param name="snapshotOffset">The <see cref="TextSnapshotOffset"/>.</param>
		/// <returns><see cref="TextSnapshotRange"/> for the offset if it's located in a collapsed region; otherwise, an empty <see cref="TextSnapshotRange"/>.</returns>
		TextSnapshotRange GetCollapsedRange(TextSnapshotOffset snapshotOffset);

		/// <summary>
		/// Returns the collapsed snapshot ranges for the specified range.
		/// </summary>
		/// <param name="snapshotRange">The <see cref="TextSnapshotRange"/>.</param>
		/// <returns>An array of <see cref="TextSnapshotRange"/> objects containing the collapsed regions or an empty array if there are none.</returns>
		NormalizedTextSnapshotRangeCollection GetCollapsedRanges(TextSnapshotRange snapshotRange);
		
	}

}
