/*
 * Exports two ranges to the HTML clipboard format and checks, through the header offsets, that
 * they frame the escaped text and the whole HTML.
 */
using System.Collections.Generic;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Exporters;
using QuaneniaSoftware.Text.Implementation;
using Xunit;

namespace QuaneniaSoftware.SyntaxEditor.Wpf30.Tests {

	/// <summary>The HTML clipboard format that copying puts beside the text (CopyToClipboardAction).</summary>
	public class HtmlExportTests {

		/// <summary>
		/// Takes the ten characters after "name:" as the number; the + 1 steps over the colon.
		/// </summary>
		private static int ReadOffset(string html, string name) {
			int index = html.IndexOf(name + ":") + name.Length + 1;
			return int.Parse(html.Substring(index, 10));
		}

		[Fact]
		public void ClipboardHtmlHeaderPointsAtTheEscapedSelectedLines() {
			TextDocument document = new CodeDocument();
			document.SetText("if a < b && c:\n    print(\"x\")\nelse: y");
			ITextSnapshot snapshot = document.CurrentSnapshot;

			// Range 0 to 14 is the whole first line and 30 to 35 is "else:" on the third, so the
			// print line between them must not appear and the fragment joins the two with a
			// newline.
			string html = TextExporters.HtmlClipboard.Export(snapshot, new List<TextRange> { new TextRange(0, 14), new TextRange(30, 35) });

			int startFragment = ReadOffset(html, "StartFragment");
			string fragment = html.Substring(startFragment, ReadOffset(html, "EndFragment") - startFragment);
			Assert.StartsWith("<table", fragment);
			Assert.EndsWith("</table>", fragment);
			Assert.Contains("if a &lt; b &amp;&amp; c:\nelse:", fragment);
			Assert.DoesNotContain("print", html);
			Assert.StartsWith("<html>", html.Substring(ReadOffset(html, "StartHTML")));
			Assert.Equal(html.Length, ReadOffset(html, "EndHTML"));
		}
	}
}
