/*
 * Feeds one string to the text formatter. From any offset it returns the rest of the string as one
 * run with a single set of properties. Past the end, it returns a one-character end-of-line.
 */
using System.Windows;
using System.Windows.Media.TextFormatting;

#pragma warning disable 1591

namespace FrameworkElementPresenter_UsingTextFlow {
	internal class SimpleTextSource : TextSource {

		// Fields
		private static readonly TextSpan<CultureSpecificCharacterBufferRange> precedingText = new TextSpan<CultureSpecificCharacterBufferRange>(0, new CultureSpecificCharacterBufferRange(System.Globalization.CultureInfo.CurrentUICulture, new CharacterBufferRange(string.Empty, 0, 0)));
		private TextRunProperties properties;
		private string text;

		// Constructors
		public SimpleTextSource(string aText, TextRunProperties aProperties) {
			this.text = aText;
			properties = aProperties;
		}

		// Overridden methods
		public override TextSpan<CultureSpecificCharacterBufferRange> GetPrecedingText(int textSourceCharacterIndexLimit) {
			// Reports no preceding text, as an empty zero-length span, whatever the limit.
			return precedingText;
		}

		public override int GetTextEffectCharacterIndexFromTextSourceCharacterIndex(int offset) {
			return 0;
		}

		public override TextRun GetTextRun(int offset) {
			// With text "abc" and offset 1, the run is "bc" of length 2. With a null text or an
			// offset at or past the end, the line ends.
			if (text != null && offset < text.Length) {
				return new TextCharacters(text, offset, text.Length - offset, properties);
			} else {
				return new TextEndOfLine(1);
			}
		}

	}

}
