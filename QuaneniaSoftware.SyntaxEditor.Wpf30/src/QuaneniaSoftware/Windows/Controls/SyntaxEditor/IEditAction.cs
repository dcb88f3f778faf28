using System.Xml;
using QuaneniaSoftware.Text.Utility;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {

	/// <summary>
	/// Represents an edit action that can be perfomed in an <see cref="IEditorView"/>.
	/// </summary>
	public interface IEditAction : IKeyedObject {

		// Methods		
		/// <summary>
		/// Returns a value indicating whether the specified view supports the edit action.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> to check.</param>
		/// <returns><b>true</b> if the view supports the edit action; otherwise, <b>false</b>.</returns>
		bool CanExecute(IEditorView view);

		/// <summary>
		/// Executes the action on the specified view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> to execute this action against.</param>
		void Execute(IEditorView view);
		
		/// <summary>
		/// Reads the action information from an XML element.
		/// </summary>
		/// <param name="reader">An <see cref="XmlReader"/> positioned at an element representing this action.</param>
		void ReadFromXml(XmlReader reader);

		/// <summary>
		/// Writes the action information to an XML element.
		/// </summary>
		/// <param name="writer">An <see cref="XmlWriter"/> positioned at the open element of an edit action.</param>
		void WriteToXml(XmlWriter writer);

		// Properties
		/// <summary>
		/// Gets a value indicating whether the action can be recorded in a macro.
		/// </summary>
		/// <value><b>true</b> if the action can be recorded in a macro; otherwise, <b>false</b>.</value>
		bool CanRecordInMacro { get; }

	}

}
