// Stand-in for the vendor's sample language that 043 and 046 set on their editors
// (QuaneniaSoftware.Windows.ProductSamples.SyntaxEditorSamples.QuickStart.AdornmentsSquigglesIntro.CustomSyntaxLanguage):
// a language whose line commenter comments script lines with "#".
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;

namespace QuaneniaSoftware.Windows.ProductSamples.SyntaxEditorSamples.QuickStart.AdornmentsSquigglesIntro {

	/// <summary>A language for the editors of scripts: "#" starts a line comment.</summary>
	public class CustomSyntaxLanguage : SyntaxLanguage {

		public CustomSyntaxLanguage() : base("CustomSyntaxLanguage") {
			RegisterService<ILineCommenter>(new LineBasedLineCommenter { StartDelimiter = "#" });
		}
	}
}
