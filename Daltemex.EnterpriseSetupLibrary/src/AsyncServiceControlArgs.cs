using System;

namespace Daltemex.EnterpriseSetupLibrary {
	/// <summary>
	/// AsyncServiceControlArgs
	/// </summary>
	public class AsyncServiceControlArgs : EventArgs {
		#region Status:Public string

		/// <summary>
		///   Gets or sets the status.
		/// </summary>
		/// <value>
		///   The status.
		/// </value>
		public string Status { get; set; }

		#endregion

		#region IsCompleted:Public bool
		/// <summary>
		///   Gets or sets a value indicating whether this instance is completed.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is completed; otherwise, <c>false</c>.
		/// </value>
		public bool IsCompleted { get; set; }

		#endregion
	}
}
