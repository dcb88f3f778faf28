/*
 * Draws a masked password as one formatted text line, made of either a repeated mask character or
 * a repeated geometry glyph. The constructors fix the font, brush, length and mask, and the
 * private setters keep them fixed afterwards. The geometry constructor falls back to a circle
 * sized from the width of a "Q" glyph. The TextLine getter builds the line once from this state
 * and then caches it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives
{
	internal class PasswordView : TextLineViewBase 
	{
		// Fields
		private System.Windows.Media.TextFormatting.TextLine textLine;
		private double fontSize;
		private Brush foreground;
		private int length;
		private char passwordChar;
		private Geometry passwordGeometry;
		private Typeface typeface;

		// Methods
		public PasswordView(FontFamily fontFamily, double fontSize, FontStyle fontStyle, FontWeight fontWeight, Brush brush, int length, char passwordChar)
		{
			FontSize = fontSize;
			Foreground = brush;
			Length = length;
			PasswordChar = passwordChar;
			Typeface = new Typeface(fontFamily, fontStyle, fontWeight, FontStretches.Normal);
		}

		/// <summary>
		/// Passes '\0' as the mask character, so the geometry becomes the mask instead.
		/// </summary>
		public PasswordView(FontFamily fontFamily, double fontSize, FontStyle fontStyle, FontWeight fontWeight, Brush brush, int length, Geometry passwordGeometry) : this(fontFamily, fontSize, fontStyle, fontWeight, brush, length, '\0')
		{
			PasswordGeometry = passwordGeometry;
			if (PasswordGeometry == null)
			{
				FormattedText formattedText = new FormattedText("Q", CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, Typeface, FontSize, Foreground); 
				// The circle's diameter is 70% of the "Q" width, floored and kept non-negative.
				// For example, a width of 10.3 gives 7.21, which floors to a 7×7 circle.
				double d = Math.Max(0, Math.Floor(formattedText.WidthIncludingTrailingWhitespace * 0.7));
				PasswordGeometry = new EllipseGeometry(new Rect(0, 0, d, d));
			}
		}



		// Properties
		public override int CaretMaximum
		{
			// The caret can sit at any position from 0 through Length, so a three-character mask
			// has four caret positions.
			get
			{
				return Length;
			}
		}

		public override int CaretMinimum
		{
			get
			{
				return 0;
			}
		}

		public double FontSize
		{
			get
			{
				return this.fontSize;
			}
			private set
			{
				this.fontSize = value;
			}
		}

		public Brush Foreground
		{
			get
			{
				return this.foreground;
			}
			private set
			{
				this.foreground = value;
			}
		}

		public int Length
		{
			get
			{
				return this.length;
			}
			private set
			{
				this.length = value;
			}
		}

		public char PasswordChar
		{
			get
			{
				return this.passwordChar;
			}
			private set
			{
				this.passwordChar = value;
			}
		}

		public Geometry PasswordGeometry
		{
			get
			{
				return this.passwordGeometry;
			}
			private set
			{
				this.passwordGeometry = value;
			}
		}

		protected override System.Windows.Media.TextFormatting.TextLine TextLine
		{
			get
			{
				// The line is built only on first access and then reused, which is possible
				// because nothing changes after construction.
				if (this.textLine == null)
				{
					GenericTextRunProperties textRunProps = new GenericTextRunProperties(Typeface, FontSize, Foreground, null, null, BaselineAlignment.Center);
					TextSource textSource;

					if (PasswordGeometry == null)
						textSource = new FormattedTextSource(new string(PasswordChar, Length), textRunProps);
					else
						textSource = new GeometryTextSource(PasswordGeometry, Length, false, textRunProps);

					TextFormatter textFormatter = TextFormatter.Create();
					// Formatting starts at index 0 with an infinite width, so the whole mask stays
					// on one line.
					this.textLine = textFormatter.FormatLine(textSource, 0, TextLineViewBase.Infinity, new GenericTextParagraphProperties(textRunProps), null);
				}

				return this.textLine;
			}
		}

		public Typeface Typeface
		{
			get
			{
				return this.typeface;
			}
			private set
			{
				this.typeface = value;
			}
		}
	}
}
