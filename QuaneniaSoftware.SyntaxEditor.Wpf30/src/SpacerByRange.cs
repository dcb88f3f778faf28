/*
 * A highlighting entry that attaches a set of intra-text spacer tags to a whole text range instead
 * of one offset. It never reports intersecting or containing another highlighting, and it rejects
 * styling and splitting. Unlike SpacerByOffset it reports HasTextDecorations as true, while
 * TextDecorations still returns null.
 */
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using System;
using System.Windows;

internal class SpacerByRange : ITextRangeHighlighting
{
    private TagSnapshotRange<IIntraTextSpacerTag> intraTextSpacers;
    private TextRange textRange;

    public SpacerByRange(TextRange range, TagSnapshotRange<IIntraTextSpacerTag> spacers)
    {
        // The range is stored as given, with no check of its bounds.
        this.TextRange = range;
        this.SetIntraTextSpacers(spacers);
    }

    public bool Intersects(ITextRangeHighlighting other) => false;

    public bool Contains(ITextRangeHighlighting other) => false;

    public bool IsHighlightingStyleSet => false;

    public TagSnapshotRange<IIntraTextSpacerTag> IntraTextSpacers => this.intraTextSpacers;

    private void SetIntraTextSpacers(TagSnapshotRange<IIntraTextSpacerTag> value) => this.intraTextSpacers = value;

    public bool HasTextDecorations => true;

    public void SetHighlightingStyle(IHighlightingStyle style, bool overwrite) => throw new NotSupportedException();

    public ITextRangeHighlighting GetSubRange(int offset) => throw new NotSupportedException();

    public IHighlightingStyle HighlightingStyle => null;

    public TextDecorationCollection TextDecorations => null;

    public TextRange TextRange
    {
        get => this.textRange;
        set => this.textRange = value;
    }

    public override string ToString() => "P:T#" + this.TextRange + "#T";
}
