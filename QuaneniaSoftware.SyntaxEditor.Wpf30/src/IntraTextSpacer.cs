using QuaneniaSoftware.Text.Tagging;

/// <summary>
/// Represents an intra-text spacer within a formatted line.
/// </summary>
internal class IntraTextSpacer {

	/// <summary>
	/// Gets or sets the number of document characters covered by the spacer.
	/// </summary>
	/// <value>The number of document characters covered by the spacer.</value>
	public int Length { get; set; }

	/// <summary>
	/// Returns the index of the last document character covered by the spacer, relative to its start.
	/// </summary>
	/// <returns>The index of the last document character covered by the spacer.</returns>
	public int GetEndIndex() {
		return Length - 1;
	}

	public int GetOffsetAdjustment() => GetEndIndex();
	public int GetOffset() => Offset;
	public int GetLength() => Length;
	public TagSnapshotRange<IIntraTextSpacerTag> GetTagRange() => Spacers;

	/// <summary>
	/// Gets or sets the intra-text spacer tag range.
	/// </summary>
	/// <value>The intra-text spacer tag range.</value>
	public TagSnapshotRange<IIntraTextSpacerTag> Spacers { get; set; }

	/// <summary>
	/// Gets or sets the offset of the spacer within the text source.
	/// </summary>
	/// <value>The offset of the spacer within the text source.</value>
	public int Offset { get; set; }
}
