namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;
	
	/// <summary>
	/// Represents the contract between an <see cref="IZoomContentControlMouseDragBehavior"/> and its container.
	/// </summary>
	public interface IZoomContentControlMouseDragBehavior {
		
		/// <summary>
		/// Provides callback logic for a mouse drag behavior to cancel.
		/// </summary>
		void Cancel();
		
		/// <summary>
		/// Provides callback logic for a mouse drag behavior to commit.
		/// </summary>
		/// <param name="point">The <see cref="Point"/>.</param>
		void Commit(Point point);
		
		/// <summary>
		/// Provides callback logic for a mouse drag behavior to update.
		/// </summary>
		/// <param name="point">The <see cref="Point"/>.</param>
		void Update(Point point);
	}
}
