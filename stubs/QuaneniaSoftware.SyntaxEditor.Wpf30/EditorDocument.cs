// Stand-in for the syntax editor's document (QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditorDocument): a code
// document with the tab, whitespace and outlining options the editor's actions read.
using System;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Outlining;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {

	/// <summary>The document of a <see cref="SyntaxEditor"/>.</summary>
	public class EditorDocument : CodeDocument, IEditorDocument {

		private IOutliningManager outliningManager;
		private int tabSize = 4;

		public EditorDocument() {
			OutliningMode = OutliningMode.None;
		}

		/// <summary>Gets or sets whether a tab key press inserts spaces.</summary>
		public bool AutoConvertTabsToSpaces { get; set; }

		public string FileName { get; set; }

		public IOutliningManager OutliningManager {
			get {
				if (outliningManager == null)
					outliningManager = new OutliningManager(this);
				return outliningManager;
			}
		}

		public OutliningMode OutliningMode { get; set; }

		/// <summary>Gets or sets the number of columns between tab stops.</summary>
		public int TabSize {
			get { return tabSize; }
			set {
				if (value < 1) throw new ArgumentOutOfRangeException("value");
				tabSize = value;
			}
		}

		public WhitespaceTrimModes WhitespaceTrimModes { get; set; }
	}
}
