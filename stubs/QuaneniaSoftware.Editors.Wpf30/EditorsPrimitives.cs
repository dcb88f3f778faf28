// Stand-in for helper classes of the vendor's Editors assembly that 001's files call and that 001 does not hold:
// the plain text view of the text box, clipboard access through 001's data stores, and brush/colour conversions.
// Written from their callers in 001; the colour texts go through 001's own ColorHelper.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	/// <summary>The laid-out line of a plain text box.</summary>
	internal class TextView : TextLineViewBase {

		private readonly Typeface typeface;
		private readonly double fontSize;
		private readonly Brush foreground;
		private readonly string text;
		private TextLine textLine;

		public TextView(FontFamily fontFamily, double fontSize, FontStyle fontStyle, FontWeight fontWeight, Brush foreground, string text) {
			this.typeface = new Typeface(fontFamily, fontStyle, fontWeight, FontStretches.Normal);
			this.fontSize = fontSize;
			this.foreground = foreground;
			this.text = text ?? string.Empty;
		}

		public override int CaretMaximum {
			get { return text.Length; }
		}

		public override int CaretMinimum {
			get { return 0; }
		}

		protected override TextLine TextLine {
			get {
				if (textLine == null) {
					SimpleTextRunProperties runProperties = new SimpleTextRunProperties(typeface, fontSize, foreground, null, null, BaselineAlignment.Center);
					TextSource source = new FrameworkElementPresenter_UsingTextFlow.SimpleTextSource(text, runProperties);
					textLine = TextFormatter.Create().FormatLine(source, 0, Infinity, new SimpleTextParagraphProperties(runProperties), null);
				}
				return textLine;
			}
		}
	}

	/// <summary>Puts 001's data stores on the clipboard and reads the clipboard into one.</summary>
	internal static class ClipboardAccessor {

		/// <summary>Returns an empty store to fill and put on the clipboard.</summary>
		public static IDataStore Create() {
			return new SimpleDataStore();
		}

		public static IDataStore CreateDataStore() {
			return Create();
		}

		/// <summary>Puts the contents of <paramref name="dataStore"/> on the clipboard.</summary>
		public static void SetDataObject(IDataStore dataStore) {
			if (dataStore == null) throw new ArgumentNullException("dataStore");
			SimpleDataStore simple = dataStore as SimpleDataStore;
			DataObjectDataStore wrapped = dataStore as DataObjectDataStore;
			IDataObject dataObject = simple != null ? simple.GetDataObject() : wrapped != null ? wrapped.InnerDataObject : null;
			if (dataObject == null) throw new ArgumentException("The store holds no data object.", "dataStore");
			Clipboard.SetDataObject(dataObject, true);
		}

		public static void SetDataStore(IDataStore dataStore) {
			SetDataObject(dataStore);
		}

		/// <summary>Returns the clipboard's contents as a store, or <c>null</c> when the clipboard is empty.</summary>
		public static IDataStore GetDataObject() {
			IDataObject dataObject = Clipboard.GetDataObject();
			return dataObject != null ? new DataObjectDataStore(dataObject) : null;
		}

		public static IDataStore GetDataStore() {
			return GetDataObject();
		}
	}

	/// <summary>Conversions between brushes, colours and texts for the brush editors: a solid colour brush stands for its colour.</summary>
	internal static class BrushHelper {

		/// <summary>Returns whether <paramref name="brush"/> is a solid colour brush, and its colour.</summary>
		public static bool TryGetColor(Brush brush, out Color color) {
			SolidColorBrush solid = brush as SolidColorBrush;
			color = solid != null ? solid.Color : default(Color);
			return solid != null;
		}

		/// <summary>Gets the colour of <paramref name="brush"/> (transparent for a brush that is no solid colour).</summary>
		public static void ConvertBrushToColor(Brush brush, out Color color) {
			if (!TryGetColor(brush, out color))
				color = Colors.Transparent;
		}

		public static void GetColorRgbHsvComponents(Brush brush, out Color color) { ConvertBrushToColor(brush, out color); }

		public static void InitColorHelperFromValue(Brush brush, out Color color) { ConvertBrushToColor(brush, out color); }

		/// <summary>Returns a frozen solid colour brush of <paramref name="color"/>.</summary>
		public static Brush CreateBrush(Color color) {
			SolidColorBrush brush = new SolidColorBrush(color);
			brush.Freeze();
			return brush;
		}

		public static Brush CreateSolidColorBrush(Color color) { return CreateBrush(color); }

		public static Brush ConvertColorToBrush(Color color) { return CreateBrush(color); }

		public static Brush BrushFromColor(Color color) { return CreateBrush(color); }

		public static Brush ConvertToUIBrush(Color color) { return CreateBrush(color); }

		/// <summary>Returns the text of a solid colour brush (its colour as ColorHelper writes it), or <c>null</c>.</summary>
		public static string ToString(Brush brush, bool includeAlpha) {
			Color color;
			return TryGetColor(brush, out color) ? ColorHelper.Format(color, null, includeAlpha) : null;
		}

		public static string ConvertToString(Brush brush, bool includeAlpha) { return ToString(brush, includeAlpha); }

		public static string TextFromBrush(Brush brush, bool includeAlpha) { return ToString(brush, includeAlpha); }
	}
}
