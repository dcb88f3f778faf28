using System;

/// <summary>
/// Holds two flags that describe a block selection.
/// </summary>
[Serializable]
internal class BlockSelectionData {

	/// <summary>
	/// Initializes a new instance of the <see cref="BlockSelectionData"/> class.
	/// </summary>
	/// <param name="leadingFlag">The value of the <see cref="LeadingFlag"/> property.</param>
	/// <param name="trailingFlag">The value of the <see cref="TrailingFlag"/> property.</param>
	internal BlockSelectionData(bool leadingFlag, bool trailingFlag) {
		LeadingFlag = leadingFlag;
		TrailingFlag = trailingFlag;
	}

	/// <summary>
	/// Gets or sets the flag passed second to the constructor.
	/// </summary>
	internal bool TrailingFlag { get; set; }

	/// <summary>
	/// Gets or sets the flag passed first to the constructor.
	/// </summary>
	internal bool LeadingFlag { get; set; }
}
