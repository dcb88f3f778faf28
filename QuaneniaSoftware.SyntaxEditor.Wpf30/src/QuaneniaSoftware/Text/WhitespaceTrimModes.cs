using System;
using System.Diagnostics.CodeAnalysis;

namespace QuaneniaSoftware.Text {

	/// <summary>
	/// Describes how whitespace should be trimmed when text is inserted.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "Whitespace")]
	[Flags()]
	public enum WhitespaceTrimModes {

		/// <summary>
		/// Do not trim whitespace.
		/// </summary>
		None = 0,

		/// <summary>
		/// Text that is pasted will have extraneous whitespace at the end of each line eliminated.
		/// </summary>
		TrailingOnPaste = 1,

		/// <summary>
		/// Text that is replaced using inline editing will have extraneous whitespace eliminated.
		/// </summary>
		TrailingOnTextReplacement = 2
	}

}
