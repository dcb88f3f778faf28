namespace QuaneniaSoftware.Text.Exporters {

	/// <summary>
	/// Provides a set of pre-configured text exporters.
	/// </summary>
	public static class TextExporters {
		
		/// <summary>
		/// Gets an <see cref="IHtmlTextExporter"/> configured for a class-based CSS HTML export.
		/// </summary>
		public static IHtmlTextExporter HtmlClassBased {
			get { return new global::PlainTextExporter(); }
		}
		
		/// <summary>
		/// Gets an <see cref="IHtmlTextExporter"/> configured for an inline CSS HTML clipboard export.
		/// </summary>
		public static IHtmlTextExporter HtmlClipboard {
			get { return new global::HtmlExporter(); }
		}
		
		/// <summary>
		/// Gets an <see cref="IHtmlTextExporter"/> configured for an inline CSS HTML export.
		/// </summary>
		public static IHtmlTextExporter HtmlInline {
			get { return new global::PlainHtmlExporter(); }
		}
		
		/// <summary>
		/// Gets an <see cref="IHtmlTextExporter"/> configured for an inline CSS HTML fragment export.
		/// </summary>
		public static IHtmlTextExporter HtmlInlineFragment {
			get { return new global::FullHtmlExporter(); }
		}
		
		/// <summary>
		/// Gets an <see cref="IRtfTextExporter"/> configured for a RTF export.
		/// </summary>
		public static IRtfTextExporter Rtf {
			get { return new global::RtfExporter(); }
		}
	}
}
