using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.TextFormatting
{
    /// <summary>
    /// Represents a <see cref="TextRunProperties"/> implementation suitable for an <see cref="TextFormatter"/>.
    /// </summary>
    internal class TextFormattingRunProperties : TextRunProperties
    {
        // Fields
        private Brush						background;		// The backing field for the BackgroundBrush property
        private Size						characterSize;	// The backing field for the CharacterSize property
        private CultureInfo					cultureInfo;	// The backing field for the CultureInfo property
        private double						emSize;			// The backing field for the FontRenderingEmSize and FontHintingEmSize properties
        private Brush						foreground;		// The backing field for the ForegroundBrush property
        private Size						spaceSize;		// The backing field for the SpaceSize property
        private TextDecorationCollection	textDecorations;// The backing field for the TextDecorations property
        private Typeface					typeface;		// The backing field for the Typeface property

        /// <summary>
        /// Initializes a new instance of the <see cref="TextFormattingRunProperties"/> class.
        /// </summary>
        /// <param name="typeface">The <see cref="Typeface"/> that should be used to format text.</param>
        /// <param name="fontSize">The font size that should be used to format text.</param>
        /// <param name="foregroundBrush">The <see cref="Brush"/> used for foreground draw operations.</param>
        /// <param name="backgroundBrush">The <see cref="Brush"/> used for background draw operations.</param>
        /// <param name="textDecorations">A <see cref="TextDecorationCollection"/> that contains the text decorations for text.</param>
        public TextFormattingRunProperties(Typeface typeface, double fontSize, Brush foregroundBrush, Brush backgroundBrush, TextDecorationCollection textDecorations)
            : base()
        {
            this.typeface = typeface;
            this.emSize = fontSize;
            this.foreground = foregroundBrush;
            this.background = backgroundBrush;
            this.textDecorations = textDecorations;
            this.cultureInfo = CultureInfo.CurrentCulture;

            // Measure space
            FormattedText formattedTextSpace = new FormattedText(" ", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface,
              fontSize, (Brush) Brushes.Black);

            this.spaceSize = new Size(formattedTextSpace.WidthIncludingTrailingWhitespace, formattedTextSpace.Height);

            // Measure character
            FormattedText formattedTextChar = new FormattedText("X", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface,
              fontSize, (Brush) Brushes.Black);

            this.characterSize = new Size(formattedTextChar.WidthIncludingTrailingWhitespace, formattedTextChar.Height);
        }

        /// <summary>
        /// Gets the <see cref="Size"/> of a character (based on measurement of the <see cref="TextRunProperties.Typeface"/> and <see cref="TextRunProperties.FontRenderingEmSize"/>).
        /// </summary>
        /// <returns>The <see cref="Size"/> of a character.</returns>
        internal Size CharacterSize
        {
            get { return this.characterSize; }
        }
        
        /// <summary>
        /// Gets the <see cref="Size"/> of a space character (based on measurement of the <see cref="TextRunProperties.Typeface"/> and <see cref="TextRunProperties.FontRenderingEmSize"/>).
        /// </summary>
        /// <returns>The <see cref="Size"/> of a space character.</returns>
        internal Size SpaceSize
        {
            get { return this.spaceSize; }
        }

        /// <summary>
        /// When overridden in a derived class, gets the background brush used to render the text reference number.
        /// </summary>
        /// <returns>The <see cref="Brush"/> used to render the text reference number.</returns>
        public sealed override Brush BackgroundBrush
        {
            get { return this.background; }
        }

        /// <summary>
        /// When overridden in a derived class, gets the <see cref="CultureInfo"/> object that indicates the culture to use when formatting or measurement is performed to handle the text reference number.
        /// </summary>
        /// <returns>The <b>CultureInfo</b> object that indicates the culture to use when formatting or measurement is performed to handle the text reference number.</returns>
        public sealed override CultureInfo CultureInfo
        {
            get { return this.cultureInfo; }
        }

        /// <summary>
        /// When overridden in a derived class, gets the em size that is used for text layout hinting.
        /// </summary>
        /// <returns>The hinting em size.</returns>
        public sealed override double FontHintingEmSize
        {
            get { return this.emSize; }
        }

        /// <summary>
        /// When overridden in a derived class, gets the em size that is used for text layout measurement.
        /// </summary>
        /// <returns>The rendering em size.</returns>
        public sealed override double FontRenderingEmSize
        {
            get { return this.emSize; }
        }

        /// <summary>
        /// When overridden in a derived class, gets the foreground brush that is applied to the content for reference number renders.
        /// </summary>
        /// <returns>The <see cref="Brush"/> applied for foregorund rendering of the text reference number.</returns>
        public sealed override Brush ForegroundBrush
        {
            get { return this.foreground; }
        }

        /// <summary>
        /// When overridden in a derived class, gets a collection of text decorations to apply to the content.
        /// </summary>
        /// <returns>The collection of text decorations to apply to the content.</returns>
        public sealed override TextDecorationCollection TextDecorations
        {
            get { return this.textDecorations; }
        }

        /// <summary>
        /// When overridden in a derived class, gets a collection of text effects that are applied to the text.
        /// </summary>
        /// <returns>A <see cref="TextEffectCollection"/> that represents text effects that are applied to the text.</returns>
        public sealed override TextEffectCollection TextEffects
        {
            get { return null; }
        }

        /// <summary>
        /// When overridden in a derived class, gets the <see cref="Typeface"/> value of the characters for text formatting and glyph extraction.
        /// </summary>
        /// <returns>The <see cref="Typeface"/> of the content.</returns>
        public sealed override Typeface Typeface
        {
            get { return this.typeface; }
        }
    }
}
