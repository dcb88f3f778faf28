/*
 * These two classes supply fixed formatting values to the WPF text formatting engine.
 * SimpleTextParagraphProperties wraps one SimpleTextRunProperties object as its default run
 * properties. It always reports left-to-right, left-aligned text with no wrapping, zero indent,
 * zero line height and no marker. SimpleTextRunProperties only returns the values given to its
 * constructor. The one exception is the culture, which it takes from the current culture when the
 * object is built.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Globalization;
using global::System.Runtime.CompilerServices;
#pragma warning disable CS0169
#pragma warning disable CS0649
#pragma warning disable CS8632

internal class SimpleTextParagraphProperties : TextParagraphProperties {
    private SimpleTextRunProperties runProperties;
    public SimpleTextParagraphProperties(SimpleTextRunProperties properties) {
        // A null argument is rejected here because DefaultTextRunProperties hands this object
        // straight to the formatter.
        if (properties == null) {
            throw new ArgumentNullException(Module.a("\u0003唕៉뙑ᐋꖼ툣涀ኘ훘", 14));
        }
        this.runProperties = properties;
    }
    public override TextRunProperties DefaultTextRunProperties {
        get { return runProperties; }
    }

    /// <summary>
    /// Every line is reported as not the first in its paragraph, so no line gets first-line
    /// treatment.
    /// </summary>
    public override bool FirstLineInParagraph {
        get { return false; }
    }

    public override FlowDirection FlowDirection {
        get { return FlowDirection.LeftToRight; }
    }

    public override double Indent {
        get { return 0d; }
    }

    public override double LineHeight {
        get { return 0d; }
    }

    public override TextAlignment TextAlignment {
        get { return TextAlignment.Left; }
    }

    /// <summary>
    /// Null means the paragraph has no list marker; the null-forgiving operator only silences the
    /// nullability warning.
    /// </summary>
    public override TextMarkerProperties TextMarkerProperties { get; } = null!;

    public override TextWrapping TextWrapping {
        get { return TextWrapping.NoWrap; }
    }
}

internal class SimpleTextRunProperties : TextRunProperties {
    private Brush backgroundBrush;
    private BaselineAlignment baselineAlignment;
    private CultureInfo culture;
    private double emSize;
    private Brush foregroundBrush;
    private TextDecorationCollection textDecorations;
    private Typeface typeface;

    public SimpleTextRunProperties(Typeface typeface, double emSize, Brush foregroundBrush, Brush backgroundBrush, TextDecorationCollection textDecorations, BaselineAlignment baselineAlignment) {
        this.typeface = typeface;
        this.emSize = emSize;
        this.foregroundBrush = foregroundBrush;
        this.backgroundBrush = backgroundBrush;
        this.textDecorations = textDecorations;
        // The culture is captured once, so later changes to CurrentCulture do not reach runs that
        // use this object.
        this.culture = CultureInfo.CurrentCulture;
        this.baselineAlignment = baselineAlignment;
    }

    public override Brush BackgroundBrush {
        get { return backgroundBrush; }
    }

    public override BaselineAlignment BaselineAlignment {
        get { return baselineAlignment; }
    }

    public override CultureInfo CultureInfo {
        get { return culture; }
    }

    /// <summary>
    /// Hinting and rendering both use the same emSize, so glyphs are hinted at the size they are
    /// drawn.
    /// </summary>
    public override double FontHintingEmSize {
        get { return emSize; }
    }

    public override double FontRenderingEmSize {
        get { return emSize; }
    }

    public override Brush ForegroundBrush {
        get { return foregroundBrush; }
    }

    public override TextDecorationCollection TextDecorations {
        get { return textDecorations; }
    }

    /// <summary>
    /// Returning null means runs using these properties have no text effects.
    /// </summary>
    public override TextEffectCollection TextEffects {
        get { return null; }
    }

    public override Typeface Typeface {
        get { return typeface; }
    }
}
