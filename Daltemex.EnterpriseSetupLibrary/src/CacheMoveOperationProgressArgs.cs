using System;

namespace Daltemex.EnterpriseSetupLibrary {
	/// <summary>
	///   <see cref="CacheMoveOperationProgressArgs"/>
	/// </summary>
	public class CacheMoveOperationProgressArgs : EventArgs {
		/// <summary>
		///   Gets the state.
		/// </summary>
		/// <value>
		///   The state.
		/// </value>
		public CacheMoveOperationProgress State { get; private set; }

		/// <summary>
		/// Hidden so that every instance is created with a state.
		/// </summary>
		private CacheMoveOperationProgressArgs() {}

		/// <summary>Initializes a new instance of the <see cref="CacheMoveOperationProgressArgs" /> class.</summary>
		/// <param name="state">The state.</param>
		public CacheMoveOperationProgressArgs(CacheMoveOperationProgress state) {
			State = state;
		}
	}
}
