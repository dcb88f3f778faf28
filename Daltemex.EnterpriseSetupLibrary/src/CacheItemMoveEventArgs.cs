using System;
using Daltemex.BackboneShared;

namespace Daltemex.EnterpriseSetupLibrary {
	/// <summary>
	/// CacheItemMoveEventArgs:EventArgs
	/// </summary>
	public class CacheItemMoveEventArgs : EventArgs {
		/// <summary>Gets the filename.</summary>
		/// <value>The filename.</value>
		public string Filename { get; private set; }

		/// <summary>
		///   Gets the data item.
		/// </summary>
		public IDataItem DataItem { get; private set; }

		/// <summary>
		///   Gets a value indicating whether this instance has errors.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance has errors; otherwise, <c>false</c>.
		/// </value>
		public bool HasErrors { get; private set; }

		/// <summary>Gets the errors.</summary>
		public string Errors { get; private set; }

		/// <summary>Initializes a new instance of the <see cref="CacheItemMoveEventArgs" /> class.</summary>
		/// <param name="dataItem">The data item.</param>
		/// <param name="filename">The filename.</param>
		/// <param name="hasErrors">if set to <c>true</c> [there were errors].</param>
		/// <param name="errors">The errors.</param>
		public CacheItemMoveEventArgs(IDataItem dataItem, string filename, bool hasErrors, string errors) {
			// The args are immutable outside this class, and Errors is stored as given whatever
			// hasErrors says.
			DataItem = dataItem;
			HasErrors = hasErrors;
			Errors = errors;
			Filename = filename;
		}
	}
}
