// Stand-in for the vendor text model's syntax languages and classification (QuaneniaSoftware.Text,
// .Implementation): a language is a bag of services keyed by type; the line commenter service comments lines.
using System;
using System.Collections.Generic;
using QuaneniaSoftware.Text.Utility;

namespace QuaneniaSoftware.Text {

	/// <summary>A classification of text (keyword, comment ...).</summary>
	public interface IClassificationType : IKeyedObject {
		string Description { get; }
	}

	/// <summary>A syntax language: the services that act on documents of the language.</summary>
	public interface ISyntaxLanguage : IKeyedObject {
		T GetService<T>() where T : class;
		object GetService(object key);
		IList<T> GetServices<T>() where T : class;
		void RegisterService<T>(T service) where T : class;
		void RegisterService(object key, object service);
		void UnregisterService<T>() where T : class;
	}

	/// <summary>A language service that comments and uncomments whole lines.</summary>
	public interface ILineCommenter {
		bool Comment(TextSnapshotRange snapshotRange, ITextChangeOptions options);
		bool Uncomment(TextSnapshotRange snapshotRange, ITextChangeOptions options);
	}
}

namespace QuaneniaSoftware.Text.Implementation {

	/// <summary>A classification type with a key and a description.</summary>
	public class ClassificationType : IClassificationType {

		public ClassificationType(string key) : this(key, key) {
		}

		public ClassificationType(string key, string description) {
			if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");
			Key = key;
			Description = description;
		}

		public string Key { get; private set; }

		public string Description { get; private set; }

		public override string ToString() {
			return Key;
		}
	}

	/// <summary>A syntax language that holds its services in registration order.</summary>
	public class SyntaxLanguage : ISyntaxLanguage {

		private static ISyntaxLanguage plainText;
		private readonly List<KeyValuePair<object, object>> services = new List<KeyValuePair<object, object>>();

		public SyntaxLanguage(string key) {
			if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");
			Key = key;
		}

		/// <summary>Gets the language of plain text, which has no services.</summary>
		public static ISyntaxLanguage PlainText {
			get {
				if (plainText == null)
					plainText = new SyntaxLanguage("PlainText");
				return plainText;
			}
		}

		public string Key { get; private set; }

		public T GetService<T>() where T : class {
			return GetService(typeof(T)) as T;
		}

		public object GetService(object key) {
			foreach (KeyValuePair<object, object> entry in services) {
				if (Equals(entry.Key, key))
					return entry.Value;
			}
			return null;
		}

		/// <summary>Returns every registered service that is a <typeparamref name="T"/>.</summary>
		public IList<T> GetServices<T>() where T : class {
			List<T> result = new List<T>();
			foreach (KeyValuePair<object, object> entry in services) {
				T service = entry.Value as T;
				if (service != null && !result.Contains(service))
					result.Add(service);
			}
			return result;
		}

		public void RegisterService<T>(T service) where T : class {
			RegisterService(typeof(T), service);
		}

		public void RegisterService(object key, object service) {
			if (key == null) throw new ArgumentNullException("key");
			for (int index = 0; index < services.Count; index++) {
				if (Equals(services[index].Key, key)) {
					services.RemoveAt(index);
					break;
				}
			}
			if (service != null)
				services.Add(new KeyValuePair<object, object>(key, service));
		}

		public void UnregisterService<T>() where T : class {
			RegisterService(typeof(T), null);
		}

		public override string ToString() {
			return Key;
		}
	}

	/// <summary>Comments lines by putting a delimiter at their start, and uncomments them by taking it away.</summary>
	public class LineBasedLineCommenter : ILineCommenter {

		/// <summary>Gets or sets the delimiter that starts a line comment, for example "#".</summary>
		public string StartDelimiter { get; set; }

		public bool Comment(TextSnapshotRange snapshotRange, ITextChangeOptions options) {
			if (string.IsNullOrEmpty(StartDelimiter) || snapshotRange.IsDeleted)
				return false;
			ITextSnapshot snapshot = snapshotRange.Snapshot;
			ITextChange change = snapshot.CreateTextChange(TextChangeTypes.Comment, options);
			int delta = 0;
			foreach (ITextSnapshotLine line in GetLines(snapshotRange)) {
				change.InsertText(line.StartOffset + delta, StartDelimiter);
				delta += StartDelimiter.Length;
			}
			return change.Apply();
		}

		public bool Uncomment(TextSnapshotRange snapshotRange, ITextChangeOptions options) {
			if (string.IsNullOrEmpty(StartDelimiter) || snapshotRange.IsDeleted)
				return false;
			ITextSnapshot snapshot = snapshotRange.Snapshot;
			ITextChange change = snapshot.CreateTextChange(TextChangeTypes.Uncomment, options);
			int delta = 0;
			foreach (ITextSnapshotLine line in GetLines(snapshotRange)) {
				string text = line.Text;
				int index = 0;
				while (index < text.Length && (text[index] == ' ' || text[index] == '\t'))
					index++;
				if (string.CompareOrdinal(text, index, StartDelimiter, 0, StartDelimiter.Length) == 0) {
					change.DeleteText(line.StartOffset + index - delta, StartDelimiter.Length);
					delta += StartDelimiter.Length;
				}
			}
			return change.Apply();
		}

		/// <summary>Returns the lines the range touches; a range ending at a line start leaves that line out.</summary>
		private static IEnumerable<ITextSnapshotLine> GetLines(TextSnapshotRange snapshotRange) {
			ITextSnapshot snapshot = snapshotRange.Snapshot;
			TextRange range = snapshotRange.TextRange.NormalizedTextRange;
			int first = snapshot.Lines.IndexOf(range.StartOffset);
			int last = snapshot.Lines.IndexOf(range.EndOffset);
			if (last > first && snapshot.Lines[last].StartOffset == range.EndOffset)
				last--;
			for (int index = first; index <= last; index++)
				yield return snapshot.Lines[index];
		}
	}
}
