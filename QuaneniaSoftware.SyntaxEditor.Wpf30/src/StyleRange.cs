using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using System;
using System.Windows;
using HighlightingStyleImplementation = QuaneniaSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation.HighlightingStyle;

/// <summary>
/// Represents a range of text that is rendered with an <see cref="IHighlightingStyle"/>.
/// </summary>
internal class StyleRange : ITextRangeHighlighting {
	private IHighlightingStyle highlightingStyle;
	private TextRange textRange;

	/// <summary>
	/// Initializes a new instance of the <see cref="StyleRange"/> class.
	/// </summary>
	/// <param name="textRange">The range of text.</param>
	/// <param name="highlightingStyle">The <see cref="IHighlightingStyle"/> of the range.</param>
	/// <exception cref="ArgumentNullException"><paramref name="highlightingStyle"/> is <see langword="null"/>.</exception>
	public StyleRange(TextRange textRange, IHighlightingStyle highlightingStyle) {
		if (highlightingStyle == null)
			throw new ArgumentNullException("");

		this.TextRange = textRange;
		this.HighlightingStyle = highlightingStyle;
	}

	/// <summary>
	/// Returns whether the specified range directly follows this range and has an equal background.
	/// </summary>
	/// <param name="other">The other range.</param>
	/// <returns><see langword="true"/> if the ranges adjoin with equal backgrounds; otherwise, <see langword="false"/>.</returns>
	public bool Intersects(ITextRangeHighlighting other) {
		var otherStyle = other.HighlightingStyle;
		if ((otherStyle == null) || (this.HighlightingStyle.Background == null) || (otherStyle.Background == null))
			return false;
		if (!this.HighlightingStyle.Background.Equals(otherStyle.Background))
			return false;

		return this.TextRange.EndOffset == other.TextRange.StartOffset;
	}

	/// <summary>
	/// Extends this range over the specified range if it directly follows this range and uses the same style.
	/// </summary>
	/// <param name="other">The other range.</param>
	/// <returns><see langword="true"/> if this range was extended; otherwise, <see langword="false"/>.</returns>
	public bool Contains(ITextRangeHighlighting other) {
		if (this.HighlightingStyle != other.HighlightingStyle)
			return false;
		if (this.TextRange.EndOffset != other.TextRange.StartOffset)
			return false;

		this.TextRange = new TextRange(this.TextRange.StartOffset, other.TextRange.EndOffset);
		return true;
	}

	/// <summary>
	/// Gets whether the highlighting style defines a background.
	/// </summary>
	public bool IsHighlightingStyleSet {
		get { return this.HighlightingStyle.Background != null; }
	}

	/// <summary>
	/// Gets the intra-text spacers of the range, which is always <see langword="null"/>.
	/// </summary>
	public TagSnapshotRange<IIntraTextSpacerTag> IntraTextSpacers {
		get { return null; }
	}

	/// <summary>
	/// Gets whether the range is rendered as a spacer, which is always <see langword="false"/>.
	/// </summary>
	public bool HasTextDecorations {
		get { return false; }
	}

	/// <summary>
	/// Combines the specified style with the current style.
	/// </summary>
	/// <param name="style">The style to combine.</param>
	/// <param name="reverseOrder">Whether the specified style is passed first to the combination.</param>
	public void SetHighlightingStyle(IHighlightingStyle style, bool reverseOrder) {
		IHighlightingStyle combinedStyle;
		if (reverseOrder)
			combinedStyle = HighlightingStyleImplementation.Merge(style, this.HighlightingStyle);
		else
			combinedStyle = HighlightingStyleImplementation.Merge(this.HighlightingStyle, style);

		this.HighlightingStyle = combinedStyle;
	}

	/// <summary>
	/// Splits the range at the specified offset.
	/// </summary>
	/// <param name="offset">The offset at which to split.</param>
	/// <returns>The part of the range that follows the offset.</returns>
	public ITextRangeHighlighting GetSubRange(int offset) {
		ITextRangeHighlighting result = new StyleRange(new TextRange(offset, this.TextRange.EndOffset), this.HighlightingStyle);
		this.TextRange = new TextRange(this.TextRange.StartOffset, offset);
		return result;
	}

	/// <summary>
	/// Gets the <see cref="IHighlightingStyle"/> of the range.
	/// </summary>
	public IHighlightingStyle HighlightingStyle {
		get { return highlightingStyle; }
		private set { highlightingStyle = value; }
	}

	/// <summary>
	/// Gets the text decorations of the range.
	/// </summary>
	public TextDecorationCollection TextDecorations {
		get {
			var style = this.HighlightingStyle as HighlightingStyleImplementation;
			if (style != null)
				return style.TextDecorations;

			return HighlightingStyleImplementation.GetTextDecorations(this.HighlightingStyle);
		}
	}

	/// <summary>
	/// Gets or sets the range of text.
	/// </summary>
	public TextRange TextRange {
		get { return textRange; }
		set { textRange = value; }
	}

	/// <summary>
	/// Returns a string representation of the range.
	/// </summary>
	/// <returns>A string representation of the range.</returns>
	public override string ToString() {
		return string.Concat(new object[] { "", this.TextRange, "", this.HighlightingStyle, "" });
	}
}
