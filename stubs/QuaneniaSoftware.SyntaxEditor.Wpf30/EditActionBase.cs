// Stand-in for the syntax editor core's EditActionBase (QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation):
// the base of 054's edit actions, keyed by the action's type name.
using System.Xml;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation {

	/// <summary>The base of the edit actions: runs on a view, can be recorded in a macro and written to XML.</summary>
	public abstract class EditActionBase : IEditAction {

		/// <summary>Gets the key of the action: its type name.</summary>
		public string Key {
			get { return GetType().Name; }
		}

		/// <summary>Gets whether the action may be recorded in a macro.</summary>
		public virtual bool CanRecordInMacro {
			get { return true; }
		}

		/// <summary>Returns whether the action can run on <paramref name="view"/>.</summary>
		public virtual bool CanExecute(IEditorView view) {
			return view != null;
		}

		public abstract void Execute(IEditorView view);

		/// <summary>Reads the action's settings; an action without settings reads nothing.</summary>
		public virtual void ReadFromXml(XmlReader reader) {
		}

		/// <summary>Writes the action's settings; an action without settings writes nothing.</summary>
		public virtual void WriteToXml(XmlWriter writer) {
		}

		public override string ToString() {
			return Key;
		}
	}

	/// <summary>The highlighted ranges of a line's text, sorted by offset, that its runs are formatted from.</summary>
	internal sealed class LineLayoutOptions : System.Collections.Generic.List<ITextRangeHighlighting> {

		internal LineLayoutOptions() {
		}

		internal LineLayoutOptions(int capacity) : base(capacity) {
		}

		/// <summary>Returns the index of the range that holds <paramref name="offset"/>, or the complement of the index of the next range.</summary>
		internal int BinarySearch(int offset) {
			int low = 0;
			int high = Count - 1;
			while (low <= high) {
				int middle = (low + high) / 2;
				QuaneniaSoftware.Text.TextRange range = this[middle].TextRange;
				if (offset < range.StartOffset)
					high = middle - 1;
				else if (offset >= range.EndOffset && !(range.IsZeroLength && offset == range.StartOffset))
					low = middle + 1;
				else
					return middle;
			}
			return ~low;
		}
	}
}
