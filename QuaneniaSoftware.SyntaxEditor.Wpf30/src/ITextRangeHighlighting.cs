using System.Windows;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Highlighting;


/// <summary>
/// Provides highlighting information about a text range exposed to UI Automation.
/// </summary>
internal interface ITextRangeHighlighting : QuaneniaSoftware.Text.ITextRangeProvider {

	/// <summary>
	/// Returns whether this range intersects the specified range.
	/// </summary>
	/// <param name="range">The range to examine.</param>
	/// <returns><c>true</c> if the ranges intersect; otherwise, <c>false</c>.</returns>
	new QuaneniaSoftware.Text.TextRange TextRange { get; set; }

	bool Intersects(ITextRangeHighlighting range);

	/// <summary>
	/// Returns whether this range contains the specified range.
	/// </summary>
	/// <param name="range">The range to examine.</param>
	/// <returns><c>true</c> if the range is contained; otherwise, <c>false</c>.</returns>
	bool Contains(ITextRangeHighlighting range);

	/// <summary>
	/// Gets whether a highlighting style is set for the range.
	/// </summary>
	bool IsHighlightingStyleSet { get; }

	/// <summary>
	/// Gets the intra-text spacers within the range.
	/// </summary>
	TagSnapshotRange<IIntraTextSpacerTag> IntraTextSpacers { get; }

	/// <summary>
	/// Gets whether the range has text decorations.
	/// </summary>
	bool HasTextDecorations { get; }

	/// <summary>
	/// Sets the highlighting style of the range.
	/// </summary>
	/// <param name="style">The highlighting style.</param>
	/// <param name="overwrite">Whether the existing style is overwritten.</param>
	void SetHighlightingStyle(IHighlightingStyle style, bool overwrite);

	/// <summary>
	/// Returns the sub-range at the specified index.
	/// </summary>
	/// <param name="index">The index of the sub-range.</param>
	/// <returns>The sub-range at the specified index.</returns>
	ITextRangeHighlighting GetSubRange(int index);

	/// <summary>
	/// Gets the highlighting style of the range.
	/// </summary>
	IHighlightingStyle HighlightingStyle { get; }

	/// <summary>
	/// Gets the text decorations of the range.
	/// </summary>
	TextDecorationCollection TextDecorations { get; }
}
