using System;
using System.Windows;
using System.Windows.Media.TextFormatting;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.TextFormatting;

/// <summary>
/// Represents an implementation of <see cref="TextParagraphProperties"/>.
/// </summary>
internal class ParagraphProperties : TextParagraphProperties {

    private double defaultIncrementalTab;
    private TextFormattingRunProperties defaultTextRunProperties;

    /// <summary>
    /// Initializes a new instance of the <see cref="ParagraphProperties"/> class.
    /// </summary>
    /// <param name="defaultTextRunProperties">The default <see cref="TextFormattingRunProperties"/>.</param>
    /// <param name="defaultIncrementalTab">Default distance between tab stops, in pixels.</param>
    /// <exception cref="System.ArgumentNullException"><paramref name="defaultIncrementalTab"/> is 0 or less.  Or, <paramref name="defaultIncrementalTab"/> is <see cref="double.NaN"/>.  Or, <paramref name="defaultTextRunProperties"/> is a <see langword="null"/> reference (<c>Nothing</c> in Visual Basic).</exception>
    public ParagraphProperties(TextFormattingRunProperties defaultTextRunProperties, double defaultIncrementalTab) {
        if (defaultTextRunProperties == null)
            throw new ArgumentNullException("defaultTextRunProperties");
        if ((defaultIncrementalTab <= 0) || double.IsNaN(defaultIncrementalTab))
            throw new ArgumentNullException("defaultIncrementalTab");

        this.defaultTextRunProperties = defaultTextRunProperties;
        this.defaultIncrementalTab = defaultIncrementalTab;
    }

    /// <summary>
    /// Gets the default distance between tab stops, in pixels.
    /// </summary>
    /// <value>The default distance between tab stops, in pixels.</value>
    public sealed override double DefaultIncrementalTab {
        get { return defaultIncrementalTab; }
    }

    /// <summary>
    /// Gets the default text run properties (typeface, size, color).
    /// </summary>
    /// <value>The default <see cref="TextFormattingRunProperties"/>.</value>
    public sealed override TextRunProperties DefaultTextRunProperties {
        get { return defaultTextRunProperties; }
    }

    /// <summary>
    /// Gets a value that indicates whether the line is the first line of the paragraph.
    /// </summary>
    /// <value>Always <see langword="false"/>.</value>
    public sealed override bool FirstLineInParagraph {
        get { return false; }
    }

    /// <summary>
    /// Gets a value that indicates whether text flows from left to right or right to left.
    /// </summary>
    /// <value>A <see cref="FlowDirection"/> value that represents left to right or right to left text.</value>
    public sealed override FlowDirection FlowDirection {
        get { return FlowDirection.LeftToRight; }
    }

    /// <summary>
    /// Gets a value that represents the indentation that the line is rendered with.
    /// </summary>
    /// <value>A value that represents the indentation, in pixels.</value>
    public sealed override double Indent {
        get { return 0.0; }
    }

    /// <summary>
    /// Gets a value that represents a specified line height for any text that is rendered with the inline property modifier.
    /// </summary>
    /// <value>The line height in pixels.</value>
    public sealed override double LineHeight {
        get { return 0.0; }
    }

    /// <summary>
    /// Gets the alignment of a line within a paragraph.
    /// </summary>
    /// <value>The <see cref="TextAlignment"/> to use.</value>
    public sealed override TextAlignment TextAlignment {
        get { return TextAlignment.Left; }
    }

    /// <summary>
    /// Gets the <see cref="TextMarkerProperties"/> or structure that determines the characteristics of a text marker.
    /// </summary>
    /// <value>The <see cref="TextMarkerProperties"/> to use.</value>
    public sealed override TextMarkerProperties TextMarkerProperties {
        get { return null; }
    }

    /// <summary>
    /// Gets a value that indicates whether or not text can move to a new line when the line width is exceeeded.
    /// </summary>
    /// <value>A value that represents a <see cref="TextWrapping"/> enumeration value.</value>
    public sealed override TextWrapping TextWrapping {
        get { return TextWrapping.Wrap; }
    }

}
