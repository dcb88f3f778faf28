// Stand-in for the syntax editor core's highlighting (QuaneniaSoftware.Windows.Controls.SyntaxEditor.Highlighting,
// .Implementation): highlighting styles (brushes, weight, slant, lines) and the registry that maps classification
// types to them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Highlighting {

	/// <summary>How an underline or strikethrough is drawn.</summary>
	public enum HighlightingStyleLineStyle {
		Default,
		None,
		Solid,
		Dot,
		Dash,
		Wave,
	}

	/// <summary>How text of a classification is drawn.</summary>
	public interface IHighlightingStyle : INotifyPropertyChanged {
		Brush Background { get; set; }
		bool? Bold { get; set; }
		string FontFamilyName { get; set; }
		double FontSize { get; set; }
		Brush Foreground { get; set; }
		bool HasDefaultFormatting { get; }
		bool IsBackgroundEditable { get; }
		bool IsBoldEditable { get; }
		bool IsForegroundEditable { get; }
		bool IsItalicEditable { get; }
		bool? Italic { get; set; }
		HighlightingStyleLineStyle StrikethroughStyle { get; set; }
		HighlightingStyleLineStyle UnderlineStyle { get; set; }
	}

	/// <summary>Maps classification types to highlighting styles.</summary>
	public interface IHighlightingStyleRegistry {
		IHighlightingStyle this[IClassificationType classificationType] { get; }
		void Register(IClassificationType classificationType, IHighlightingStyle style);
		bool Unregister(IClassificationType classificationType);
	}

	/// <summary>An object (a tag, a language) that brings its own highlighting style registry.</summary>
	public interface IHighlightingStyleRegistryProvider {
		IHighlightingStyleRegistry HighlightingStyleRegistry { get; }
	}

	/// <summary>The classification types of the editor's own display items.</summary>
	public static class DisplayItemClassificationTypes {
		public static readonly IClassificationType IndicatorMargin = new ClassificationType("IndicatorMargin", "Indicator Margin");
		public static readonly IClassificationType LineNumbers = new ClassificationType("LineNumbers", "Line Numbers");
		public static readonly IClassificationType PlainText = new ClassificationType("PlainText", "Plain Text");
		public static readonly IClassificationType VisibleWhitespace = new ClassificationType("VisibleWhitespace", "Visible Whitespace");
	}
}

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation {

	/// <summary>A highlighting style.</summary>
	public class HighlightingStyle : IHighlightingStyle {

		private Brush background;
		private bool? bold;
		private string fontFamilyName;
		private double fontSize;
		private Brush foreground;
		private bool? italic;
		private HighlightingStyleLineStyle strikethroughStyle;
		private HighlightingStyleLineStyle underlineStyle;

		public HighlightingStyle() {
			IsBackgroundEditable = IsBoldEditable = IsForegroundEditable = IsItalicEditable = true;
		}

		public HighlightingStyle(Brush foreground) : this() {
			this.foreground = foreground;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public Brush Background { get { return background; } set { background = value; OnPropertyChanged("Background"); } }
		public bool? Bold { get { return bold; } set { bold = value; OnPropertyChanged("Bold"); } }
		public string FontFamilyName { get { return fontFamilyName; } set { fontFamilyName = value; OnPropertyChanged("FontFamilyName"); } }
		public double FontSize { get { return fontSize; } set { fontSize = value; OnPropertyChanged("FontSize"); } }
		public Brush Foreground { get { return foreground; } set { foreground = value; OnPropertyChanged("Foreground"); } }
		public bool? Italic { get { return italic; } set { italic = value; OnPropertyChanged("Italic"); } }
		public HighlightingStyleLineStyle StrikethroughStyle { get { return strikethroughStyle; } set { strikethroughStyle = value; OnPropertyChanged("StrikethroughStyle"); } }
		public HighlightingStyleLineStyle UnderlineStyle { get { return underlineStyle; } set { underlineStyle = value; OnPropertyChanged("UnderlineStyle"); } }
		public bool IsBackgroundEditable { get; set; }
		public bool IsBoldEditable { get; set; }
		public bool IsForegroundEditable { get; set; }
		public bool IsItalicEditable { get; set; }

		/// <summary>Gets whether the style changes nothing of the default text formatting.</summary>
		public bool HasDefaultFormatting {
			get {
				return background == null && foreground == null && !bold.HasValue && !italic.HasValue && fontFamilyName == null && fontSize <= 0
					&& (underlineStyle == HighlightingStyleLineStyle.Default || underlineStyle == HighlightingStyleLineStyle.None)
					&& (strikethroughStyle == HighlightingStyleLineStyle.Default || strikethroughStyle == HighlightingStyleLineStyle.None);
			}
		}

		/// <summary>Gets the underline and strikethrough of the style as text decorations, or null.</summary>
		public TextDecorationCollection TextDecorations {
			get { return GetTextDecorations(this); }
		}

		/// <summary>Returns a style with the values of <paramref name="overlay"/>, and of <paramref name="baseStyle"/> where the overlay sets none.</summary>
		public static IHighlightingStyle Merge(IHighlightingStyle overlay, IHighlightingStyle baseStyle) {
			if (overlay == null) return baseStyle;
			if (baseStyle == null) return overlay;
			HighlightingStyle result = new HighlightingStyle();
			result.background = overlay.Background ?? baseStyle.Background;
			result.foreground = overlay.Foreground ?? baseStyle.Foreground;
			result.bold = overlay.Bold ?? baseStyle.Bold;
			result.italic = overlay.Italic ?? baseStyle.Italic;
			result.fontFamilyName = overlay.FontFamilyName ?? baseStyle.FontFamilyName;
			result.fontSize = overlay.FontSize > 0 ? overlay.FontSize : baseStyle.FontSize;
			result.underlineStyle = overlay.UnderlineStyle != HighlightingStyleLineStyle.Default ? overlay.UnderlineStyle : baseStyle.UnderlineStyle;
			result.strikethroughStyle = overlay.StrikethroughStyle != HighlightingStyleLineStyle.Default ? overlay.StrikethroughStyle : baseStyle.StrikethroughStyle;
			return result;
		}

		/// <summary>Returns the underline and strikethrough of <paramref name="style"/> as text decorations, or null.</summary>
		public static TextDecorationCollection GetTextDecorations(IHighlightingStyle style) {
			if (style == null)
				return null;
			TextDecorationCollection result = null;
			if (style.UnderlineStyle != HighlightingStyleLineStyle.Default && style.UnderlineStyle != HighlightingStyleLineStyle.None) {
				result = new TextDecorationCollection();
				result.Add(CreateDecoration(TextDecorationLocation.Underline, style.UnderlineStyle, style.Foreground));
			}
			if (style.StrikethroughStyle != HighlightingStyleLineStyle.Default && style.StrikethroughStyle != HighlightingStyleLineStyle.None) {
				if (result == null)
					result = new TextDecorationCollection();
				result.Add(CreateDecoration(TextDecorationLocation.Strikethrough, style.StrikethroughStyle, style.Foreground));
			}
			return result;
		}

		private static TextDecoration CreateDecoration(TextDecorationLocation location, HighlightingStyleLineStyle lineStyle, Brush brush) {
			Pen pen = new Pen(brush ?? Brushes.Black, 1);
			if (lineStyle == HighlightingStyleLineStyle.Dot)
				pen.DashStyle = DashStyles.Dot;
			else if (lineStyle == HighlightingStyleLineStyle.Dash)
				pen.DashStyle = DashStyles.Dash;
			return new TextDecoration(location, pen, 0, TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended);
		}

		protected virtual void OnPropertyChanged(string propertyName) {
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>A registry of highlighting styles, keyed by the classification types' keys.</summary>
	public class HighlightingStyleRegistry : IHighlightingStyleRegistry {

		private readonly Dictionary<string, IHighlightingStyle> styles = new Dictionary<string, IHighlightingStyle>();

		public IHighlightingStyle this[IClassificationType classificationType] {
			get {
				IHighlightingStyle style;
				if (classificationType != null && styles.TryGetValue(classificationType.Key, out style))
					return style;
				return null;
			}
		}

		public void Register(IClassificationType classificationType, IHighlightingStyle style) {
			if (classificationType == null) throw new ArgumentNullException("classificationType");
			styles[classificationType.Key] = style;
		}

		public bool Unregister(IClassificationType classificationType) {
			return classificationType != null && styles.Remove(classificationType.Key);
		}
	}
}
