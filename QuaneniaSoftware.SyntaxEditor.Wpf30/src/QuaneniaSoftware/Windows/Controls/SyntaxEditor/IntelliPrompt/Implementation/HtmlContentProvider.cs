#region Using Directives

using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;
using QuaneniaSoftware.Windows.Media;

#endregion

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
	/// <summary>
	/// Represents an HTML content provider.
	/// </summary>
	public class HtmlContentProvider : IContentProvider
	{
		
		private string htmlSnippet;

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the HtmlContentProvider class.
		/// </summary>
		public HtmlContentProvider(string htmlSnippet)
		{
			this.HtmlSnippet = htmlSnippet;
		}
		#endregion

		#region GetContent

		/// <summary>
		/// Gets an object containing the content.
		/// </summary>
		public virtual object GetContent() {
			return GetSnippetFromHtml(HtmlSnippet);
		}
		#endregion

		#region GetImage

		/// <summary>
		/// Gets an <see cref="Image"/> from the specified source.
		/// </summary>
		/// <param name="source">The image source value.</param>
		/// <returns>
		/// An <see cref="Image"/> instance.
		/// </returns>
		protected virtual Image GetImage(string source) {
			return null;
		}
		#endregion
		#region ResolveImage

		/// <summary>
		/// Resolves an <see cref="Image"/> from the specified source, using a common image when the source names one.
		/// </summary>
		/// <param name="source">The image source value.</param>
		/// <returns>
		/// An <see cref="Image"/> instance.
		/// </returns>
		private Image ResolveImage(string source) {
			if ((source != null) && (source.StartsWith("commonimage:", StringComparison.OrdinalIgnoreCase))) {
				string imageName = source.Substring("commonimage:".Length);
				try {
					CommonImage commonImage = (CommonImage)Enum.Parse(typeof(CommonImage), imageName, true);
					Image image = new Image();
					image.SnapsToDevicePixels = true;
					image.Stretch = Stretch.None;
					image.Source = new CommonImageSourceProvider(commonImage).GetImageSource();
					return image;
				}
				catch (ArgumentNullException) {}
				catch (ArgumentException) {}
			}
			return GetImage(source);
		}
		#endregion
		#region GetSnippetFromHtml

		/// <summary>
		/// Gets a snippet from the specified HTML source
		/// </summary>
		/// <param name="value">The HTML source value.</param>
		/// <returns>
		/// An object containing the snippet.
		/// </returns>
		private UIElement GetSnippetFromHtml(string value) {
			String dummyXml = String.Format(CultureInfo.InvariantCulture, "<document>{0}</document>", value);

			using (StringReader stringReader = new StringReader(dummyXml)) {
				using (XmlTextReader xmlReader = new XmlTextReader(stringReader) { XmlResolver = null }) {
					// Create the text block
					TextBlock textBlock = new TextBlock();
					textBlock.SnapsToDevicePixels = true;
					textBlock.TextWrapping = TextWrapping.Wrap;
					FillInlines(textBlock, xmlReader);

					return textBlock;
				}
			}
		}
		#endregion
		#region FillInlines

		/// <summary>
		/// Fills the inlines for the specified <see cref="TextBlock"/> instance.
		/// </summary>
		/// <param name="textBlock">The <see cref="TextBlock"/> instance.</param>
		/// <param name="xmlReader">The <see cref="XmlReader"/> instance.</param>
		private void FillInlines(TextBlock textBlock, XmlReader xmlReader) {
			Inline inline = null;
			XmlNodeType nodeType;

			while (xmlReader.Read()) {
				nodeType = xmlReader.NodeType;
				switch (nodeType) {
					case XmlNodeType.Element:
						// Get inline
						inline = GetInline(xmlReader);
						if (inline != null)
							textBlock.Inlines.Add(inline);
						break;

					case XmlNodeType.Text:
					case XmlNodeType.Whitespace:
					case XmlNodeType.SignificantWhitespace:
						// Add text inline
						textBlock.Inlines.Add(xmlReader.Value);
						break;
				}
			}
		}
		#endregion
		#region FillInlines

		/// <summary>
		/// Fills the inlines for the specified <see cref="Span"/> instance.
		/// </summary>
		/// <param name="xmlReader">The <see cref="XmlReader"/> instance.</param>
		/// <param name="xmlReaderCurrentNodeName">The current XML element node name.</param>
		/// <param name="span">The <see cref="Span"/> instance.</param>
		private Span FillInlines(XmlReader xmlReader, string xmlReaderCurrentNodeName, Span span) {
			Inline inline = null;
			String nodeName;
			XmlNodeType nodeType;

			while (xmlReader.Read()) {
				nodeType = xmlReader.NodeType;
				switch (nodeType) {
					case XmlNodeType.Element:
						// Get inline
						inline = GetInline(xmlReader);
						if (inline != null)
							span.Inlines.Add(inline);
						break;

					case XmlNodeType.Text:
						// Add text inline
						span.Inlines.Add(xmlReader.Value);
						break;

					case XmlNodeType.Whitespace:
					case XmlNodeType.SignificantWhitespace:
						span.Inlines.Add(xmlReader.Value);
						break;

					case XmlNodeType.EndElement:
						nodeName = xmlReader.Name.ToLower(CultureInfo.CurrentCulture);
						if (nodeName == xmlReaderCurrentNodeName)
							return span;
						break;
				}
			}

			return null;
		}
		#endregion

		#region GetInline

		/// <summary>
		/// Gets the inline(s) for the specified XML path.
		/// </summary>
		/// <param name="xmlReader">The <see cref="XmlReader"/> instance.</param>
		/// <returns>
		/// An <see cref="Inline"/> instance.
		/// </returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private Inline GetInline(XmlReader xmlReader) {
			Inline inline = null;
			string styleValue = xmlReader.GetAttribute("style");
			// Normalize to lower case
			string nodeName = xmlReader.Name.ToLower(CultureInfo.CurrentCulture);
			switch (nodeName) {
				case "a":
					{
						string hrefValue = xmlReader.GetAttribute("href");
						if ((hrefValue != null) && (!xmlReader.IsEmptyElement))
							inline = FillInlines(xmlReader, nodeName, new Hyperlink() { NavigateUri = new Uri(hrefValue) });
						break;
					}

				case "b":
				case "strong":
					if (!xmlReader.IsEmptyElement)
						inline = FillInlines(xmlReader, nodeName, new Bold());
					break;

				case "br":
					inline = new LineBreak();
					break;

				case "em":
				case "i":
					if (!xmlReader.IsEmptyElement)
						inline = FillInlines(xmlReader, nodeName, new Italic());
					break;

				case "img":
					{
						string xmlSrc = xmlReader.GetAttribute("src");
						if (xmlSrc != null) {
							Image image = ResolveImage(xmlSrc);
							if (image != null) {
								inline = new InlineUIContainer(image);

								// Apply the vertical alignment
								string alignValue = xmlReader.GetAttribute("align");
								if (alignValue != null) {
									alignValue = alignValue.ToLower(CultureInfo.CurrentCulture);
									if (alignValue == "bottom")
										inline.BaselineAlignment = BaselineAlignment.Bottom;
									else
										inline.BaselineAlignment = BaselineAlignment.Baseline;
								}
							}
						}
						break;
					}

				case "span":
					if (!xmlReader.IsEmptyElement)
						inline = FillInlines(xmlReader, nodeName, new Span());
					break;

				case "u":
					if (!xmlReader.IsEmptyElement)
						inline = FillInlines(xmlReader, nodeName, new Underline());
					break;
			}

			if ((inline != null) && (styleValue != null))
				ApplyTextAttributeValue(inline, styleValue);

			return inline;
		}
		#endregion

		#region ApplyTextAttributeValue

		/// <summary>
		/// Applies the text attribute value.
		/// </summary>
		/// <param name="inline">The <see cref="Inline"/> instance.</param>
		/// <param name="value">The attribute value.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		internal static void ApplyTextAttributeValue(Inline inline, string value) {
			if (value != null) {
				string[] values = value.Split(';');
				foreach (string currentValue in values) {
					if (currentValue.Trim().Length <= 0)
						continue;

					string[] splitItems = currentValue.Trim().Split(':');
					if (splitItems.Length != 2)
						continue;

					string curProperty = splitItems[1].Trim();
					if (curProperty.Length > 0) {
						string curSelector = splitItems[0].Trim();
						switch (curSelector) {
							#region APPLIEDTO
							case "VT":
								try {
									var curColor = UIColor.FromWebColor(curProperty);
									inline.Foreground = (Brush)DispatcherHelper.CreateSolidBrush(curColor.ToColor());
								}
								catch (ArgumentException) {}
								break;

							case "BG":
								try {
									var curColor2 = UIColor.FromWebColor(curProperty);
									inline.Background = (Brush)DispatcherHelper.CreateSolidBrush(curColor2.ToColor());
								}
								catch (ArgumentException) {}
								break;
							#endregion

							case "FONTFAMILY":
								inline.FontFamily = new FontFamily(curProperty);
								break;

							case "FONTSIZE":
								// Check for numeric size
								if ((curProperty.Length <= 2) || (char.IsNumber(curProperty[curProperty.Length - 2]))) {
									double curSize;
									if (double.TryParse(curProperty, out curSize)) {
										inline.FontSize = (curSize * 96.0 / 72.0);
									}
								}
								// Strip the two-letter unit and convert from points to pixels
								else {
									double curPointSize;
									if (double.TryParse(curProperty.Substring(0, curProperty.Length - 2), out curPointSize)) {
										inline.FontSize = ((curPointSize) * 96.0 / 72.0);
									}
								}
								break;

							case "FONTSTYLE":
								switch (curProperty.ToUpperInvariant()) {
									case "ITALIC":
									case "OBLIQUE":
										inline.FontStyle = FontStyles.Italic;
										break;
									case "NORMAL":
										inline.FontStyle = FontStyles.Normal;
										break;
								}
								break;

							case "FONTWEIGHT":
								switch (curProperty.ToUpperInvariant()) {
									// Bold
									case "BOLD":
									case "BOLDER":
									case "600":
									case "700":
									case "800":
									case "900":
										inline.FontWeight = FontWeights.Bold;
										break;

									// Normal
									case "NORMAL":
									case "LIGHTER":
									case "100":
									case "200":
									case "300":
									case "400":
									case "500":
										inline.FontWeight = FontWeights.Normal;
										break;
								}
								break;

							case "TEXTDECORATION":
								inline.TextDecorations.Clear();
								switch (curProperty.ToUpperInvariant()) {
									case "UNDERLINE":
										inline.TextDecorations.Add(new TextDecoration(TextDecorationLocation.Underline, null, 0.0, TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended));
										break;

									case "LINE-THROUGH":
										inline.TextDecorations.Add(new TextDecoration(TextDecorationLocation.Strikethrough, null, 0.0, TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended));
										break;
								}
								break;
						}
					}
				}
			}
		}
		#endregion

		#region Strings & Regexes

		#region Escape

		/// <summary>
		/// Translates a string into HTML format.
		/// </summary>
		/// <param name="text">The string to translate.</param>
		/// <returns>The HTML.</returns>
		public static string Escape(string text) {
			return EncodeHtml(text, true);
		}

		/// <summary>
		/// Translates a string into HTML format.
		/// </summary>
		/// <param name="text">The string to translate.</param>
		/// <param name="escapeLineBreaks">Whether to escape line breaks.</param>
		/// <returns>The HTML.</returns>
		internal static string EncodeHtml(string text, bool escapeLineBreaks) {
			if (null == text) return null;
			StringBuilder sb = new StringBuilder();
			int pos = 0;
			while (pos < text.Length) {
				char c = text[pos];
				switch (c) {
					case '\r':
						break;
					case '\n':
						if (escapeLineBreaks) {
							sb.Append("<br />");
						}
						else {
							sb.Append("\n");
						}
						break;
					case '<':
						sb.Append("&lt;");
						break;
					case '>':
						sb.Append("&gt;");
						break;
					case '&':
						sb.Append("&amp;");
						break;
					case '"':
						sb.Append("&quot;");
						break;
					default:
						if (c >= 160) {
							sb.Append("&#" + ((int)c).ToString(NumberFormatInfo.InvariantInfo) + ";");
						}
						else {
							sb.Append(c);
						}
						break;
				}
				pos++;
			}
			return sb.ToString();
		}
		#endregion
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the HTML snippet.
		/// </summary>
		/// <value>The HTML snippet.</value>
		public string HtmlSnippet {
			get { return htmlSnippet; }
			set { htmlSnippet = value; }
		}
		#endregion
    }
}
