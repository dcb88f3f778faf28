using System;

namespace Daltemex.EnterpriseSetupLibrary {
	/// <summary>
	/// CacheMoveSpaceEventArgs:EventArgs
	/// </summary>
	public class CacheMoveSpaceEventArgs : EventArgs  {
		/// <summary>Gets the space required.</summary>
		/// <value>The space required.</value>
		public long SpaceRequired { get; internal set; }

		/// <summary>Gets the space available.</summary>
		/// <value>The space available.</value>
		public long SpaceAvailable { get; internal set; }

		/// <summary>Gets the errors.</summary>
		/// <value>The errors.</value>
		public string Errors { get; internal set; }

		/// <summary>Gets the progress.</summary>
		/// <value>The progress.</value>
		public int Progress { get; internal set; }

		/// <summary>Initializes a new instance of the <see cref="CacheMoveSpaceEventArgs" /> class.</summary>
		/// <param name="spaceRequired">The space required.</param>
		/// <param name="spaceAvailable">The space available.</param>
		/// <param name="errors">The errors.</param>
		public CacheMoveSpaceEventArgs(long spaceRequired, long spaceAvailable, string errors) {
			// Progress is not set here and stays 0 unless code in the same assembly sets it.
			SpaceRequired = spaceRequired;
			SpaceAvailable = spaceAvailable;
			Errors = errors;
		}
	}
}
