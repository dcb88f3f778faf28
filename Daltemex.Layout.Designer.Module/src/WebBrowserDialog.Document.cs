using mshtml;

namespace Daltemex.Presentation.Design
{
	public partial class WebBrowserDialog
	{
		/// <summary>
		/// Brings a newly loaded page to the scroll position BrowserBounds holds (as the modern dialog does), so the
		/// zone's part of the page shows.
		/// </summary>
		private void UpdateDocument(object document)
		{
			var htmlDoc = document as IHTMLDocument2;
			if (htmlDoc != null)
			{
				SetScrollPosition(htmlDoc, BrowserBounds.TopLeft);
			}
		}
	}
}
