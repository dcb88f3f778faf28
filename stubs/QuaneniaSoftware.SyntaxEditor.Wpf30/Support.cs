// Stand-in for internal helpers of the syntax editor assembly that 054's files call: offset helpers, clipboard
// access, ordering of orderable objects, string helpers and the product's string resources (SR).
using System;
using System.Collections.Generic;
using System.Resources;
using System.Text;
using System.Windows;
using QuaneniaSoftware.Products;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Utility;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation {

	/// <summary>Offset helpers of the edit actions. Views show every character (no collapsed regions), so offsets stay where they are.</summary>
	internal static class Helper {

		/// <summary>Returns the offset of the character after the one at the snapshot offset, or the offset itself when <paramref name="inclusive"/>.</summary>
		internal static int GetNextOffset(IEditorView view, TextSnapshotOffset snapshotOffset, bool inclusive) {
			int length = snapshotOffset.Snapshot.Length;
			int offset = Math.Max(0, Math.Min(snapshotOffset.Offset, length));
			if (inclusive || offset >= length)
				return offset;
			if (char.IsHighSurrogate(snapshotOffset.Snapshot[offset]) && offset + 1 < length)
				return offset + 2;
			return offset + 1;
		}

		/// <summary>Returns the start of the character at the snapshot offset.</summary>
		internal static int a(IEditorView view, TextSnapshotOffset snapshotOffset, bool backward) {
			int offset = Math.Max(0, Math.Min(snapshotOffset.Offset, snapshotOffset.Snapshot.Length));
			if (offset > 0 && offset < snapshotOffset.Snapshot.Length && char.IsLowSurrogate(snapshotOffset.Snapshot[offset]))
				return offset - 1;
			return offset;
		}

		/// <summary>Returns the offset of the view that stands for the snapshot offset.</summary>
		internal static int ToViewOffset(IEditorView view, TextSnapshotOffset snapshotOffset, bool backward) {
			return Math.Max(0, Math.Min(snapshotOffset.Offset, snapshotOffset.Snapshot.Length));
		}

		/// <summary>Returns the offset that a block selection moves to.</summary>
		internal static int AdjustBlockOffset(IEditorView view, TextSnapshotOffset snapshotOffset, bool backward) {
			return ToViewOffset(view, snapshotOffset, backward);
		}
	}

	/// <summary>Puts data stores on the clipboard and reads them back.</summary>
	internal static class ClipboardAccessor {

		/// <summary>Returns the data on the clipboard, or null.</summary>
		internal static IDataStore a() {
			return GetDataObject();
		}

		internal static IDataStore GetDataObject() {
			try {
				IDataObject dataObject = Clipboard.GetDataObject();
				return dataObject != null ? new DataObjectDataStore(dataObject) : null;
			}
			catch (System.Runtime.InteropServices.ExternalException) {
				return null;
			}
		}

		internal static IDataStore CreateDataObject() {
			return new DataObjectDataStore(new DataObject());
		}

		internal static void SetDataObject(IDataStore dataStore) {
			if (dataStore == null)
				return;
			try {
				Clipboard.SetDataObject(dataStore.ToDataObject(), true);
			}
			catch (System.Runtime.InteropServices.ExternalException) {
			}
		}
	}

	/// <summary>A data store over a WPF data object.</summary>
	internal sealed class DataObjectDataStore : IDataStore {

		private readonly IDataObject dataObject;

		internal DataObjectDataStore(IDataObject dataObject) {
			this.dataObject = dataObject;
		}

		public object GetData(string format) {
			return dataObject.GetData(format);
		}

		public bool GetDataPresent(string format) {
			return dataObject.GetDataPresent(format);
		}

		public void SetData(string format, object data, bool autoConvert) {
			dataObject.SetData(format, data, autoConvert);
		}

		public IDataObject ToDataObject() {
			return dataObject;
		}
	}

	/// <summary>Puts orderable objects in the order their orderings ask for, otherwise keeping their order.</summary>
	internal static class OrderableHelper {

		internal static T[] Sort<T>(IEnumerable<T> items) where T : IOrderable {
			List<T> remaining = new List<T>();
			if (items != null)
				remaining.AddRange(items);
			List<T> result = new List<T>();
			while (remaining.Count > 0) {
				int chosen = 0;
				for (int index = 0; index < remaining.Count; index++) {
					if (!MustFollowAnother(remaining[index], remaining)) {
						chosen = index;
						break;
					}
				}
				result.Add(remaining[chosen]);
				remaining.RemoveAt(chosen);
			}
			return result.ToArray();
		}

		/// <summary>Returns whether <paramref name="item"/> must come after one of <paramref name="others"/>.</summary>
		private static bool MustFollowAnother<T>(T item, List<T> others) where T : IOrderable {
			foreach (T other in others) {
				if (ReferenceEquals(other, item))
					continue;
				if (item.Orderings != null) {
					foreach (Ordering ordering in item.Orderings) {
						if (ordering != null && ordering.Placement == OrderPlacement.After && ordering.Key == other.Key)
							return true;
					}
				}
				if (other.Orderings != null) {
					foreach (Ordering ordering in other.Orderings) {
						if (ordering != null && ordering.Placement == OrderPlacement.Before && ordering.Key == item.Key)
							return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>String helpers of the edit actions.</summary>
	internal static class StringHelper {

		internal static readonly string Empty = string.Empty;

		/// <summary>Takes the trailing spaces and tabs off each line of <paramref name="text"/>; returns whether any were there.</summary>
		internal static bool TrimTrailingWhitespace(ref string text) {
			if (string.IsNullOrEmpty(text))
				return false;
			string[] lines = text.Split('\n');
			bool changed = false;
			for (int index = 0; index < lines.Length; index++) {
				string line = lines[index];
				bool hasReturn = line.EndsWith("\r", StringComparison.Ordinal);
				string body = hasReturn ? line.Substring(0, line.Length - 1) : line;
				string trimmed = body.TrimEnd(' ', '\t');
				if (trimmed.Length != body.Length) {
					changed = true;
					lines[index] = trimmed + (hasReturn ? "\r" : string.Empty);
				}
			}
			if (changed)
				text = string.Join("\n", lines);
			return changed;
		}
	}
}

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {

	/// <summary>A data store held in a dictionary (a recorded paste, a drag source).</summary>
	public class SimpleDataStore : IDataStore {

		private readonly Dictionary<string, object> data = new Dictionary<string, object>();

		public object GetData(string format) {
			object value;
			return format != null && data.TryGetValue(format, out value) ? value : null;
		}

		public bool GetDataPresent(string format) {
			return format != null && data.ContainsKey(format);
		}

		public void SetData(string format, object value, bool autoConvert) {
			if (format == null) throw new ArgumentNullException("format");
			data[format] = value;
			if (autoConvert && value is string) {
				if (format == DataFormats.Text && !data.ContainsKey(DataFormats.UnicodeText))
					data[DataFormats.UnicodeText] = value;
				else if (format == DataFormats.UnicodeText && !data.ContainsKey(DataFormats.Text))
					data[DataFormats.Text] = value;
			}
		}

		public IDataObject ToDataObject() {
			DataObject dataObject = new DataObject();
			foreach (KeyValuePair<string, object> entry in data)
				dataObject.SetData(entry.Key, entry.Value);
			return dataObject;
		}
	}
}

namespace QuaneniaSoftware.Products.SyntaxEditor {

	/// <summary>The string resources of the syntax editor. The resource strings are not in the suite: a name is its own text.</summary>
	public sealed class SR : SRBase {

		private static volatile SR instance;

		private SR() {
		}

		private static SR Instance {
			get {
				if (instance == null)
					instance = new SR();
				return instance;
			}
		}

		public override ResourceManager ResourceManager {
			get { return null; }
		}

		public static string GetString(string name) {
			return Instance.GetStringCore(name, null);
		}

		public static string GetString(SRName name) {
			return GetString(name.ToString());
		}

		public static string GetString(SRName name, params object[] args) {
			return Instance.GetStringCore(name.ToString(), args);
		}

		public static void SetCustomString(string name, string value) {
			Instance.SetCustomStringCore(name, value);
		}
	}
}
