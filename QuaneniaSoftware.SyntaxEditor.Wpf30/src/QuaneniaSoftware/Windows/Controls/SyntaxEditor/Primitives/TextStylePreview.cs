/*
 * Shows a sample of an IHighlightingStyle. Visual values are taken from that style first, then
 * from the ambient registry's plain-text style, then from the control's own properties, and are
 * copied onto the templated TextBlock. The control's Background is coerced to match as well. When
 * HighlightingStyle changes, the static callback refreshes the visuals and moves a PropertyChanged
 * subscription from the old style object to the new one, so later edits to the style also refresh
 * the preview. OnApplyTemplate refreshes again, because before a template is applied the TextBlock
 * part cannot be found and the update stops after the background.
 */
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Themes;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {
	/// <summary>Displays a preview of an <see cref="IHighlightingStyle" /> in a <see cref="TextBlock" />.</summary>
	[TemplatePart(Name = "PART_TextBlock", Type = typeof(TextBlock))]
	public class TextStylePreview : Control {

		/// <summary>
		/// Must match the TemplatePart attribute and the element name in the control template,
		/// because UpdateVisualProperties finds the TextBlock with GetTemplateChild by this name.
		/// </summary>
		private const string textBlockName = "PART_TextBlock";

		/// <summary>Identifies the <see cref="HighlightingStyle"/> dependency property</summary>
		public static readonly DependencyProperty HighlightingStyleProperty;

		/// <summary>
		/// Registers HighlightingStyle with AffectsRender and a change callback. It also overrides
		/// Background so every evaluation passes through CoerceBackgroundValue, which lets the
		/// style, not only the set value, decide the effective background.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static TextStylePreview() {
			// Create the dependency properties
			HighlightingStyleProperty = DependencyProperty.Register("HighlightingStyle", typeof(IHighlightingStyle), typeof(TextStylePreview), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnHighlightingStyleChanged)));

			// Override metadata
			Control.BackgroundProperty.OverrideMetadata(typeof(TextStylePreview), new FrameworkPropertyMetadata(SystemColors.WindowBrush, null, new CoerceValueCallback(CoerceBackgroundValue)));
			Control.ForegroundProperty.OverrideMetadata(typeof(TextStylePreview), new FrameworkPropertyMetadata(SystemColors.WindowTextBrush));
			Control.FontFamilyProperty.OverrideMetadata(typeof(TextStylePreview), new FrameworkPropertyMetadata(new FontFamily(SyntaxEditor.GetSourceCodeFontFamilyName())));
			// Default size in device-independent units; UpdateVisualProperties replaces it
			// whenever the style or plain-text style supplies a positive point size.
			Control.FontSizeProperty.OverrideMetadata(typeof(TextStylePreview), new FrameworkPropertyMetadata((double)12.0f));
			// Together with Focusable set to false below, this keeps keyboard focus and tab
			// navigation off the preview.
			Control.IsTabStopProperty.OverrideMetadata(typeof(TextStylePreview), new FrameworkPropertyMetadata(false));
			// Points the control at its theme style, which supplies the template containing
			// PART_TextBlock.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TextStylePreview), new FrameworkPropertyMetadata(typeof(TextStylePreview)));
			UIElement.FocusableProperty.OverrideMetadata(typeof(TextStylePreview), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Called when the highlighting style property is changed.
		/// </summary>
		/// <param name="oldHighlightingStyle">The old highlighting style.</param>
		/// <param name="newHighlightingStyle">The new highlighting style.</param>
		private void OnHighlightingStyleChanged(IHighlightingStyle oldHighlightingStyle, IHighlightingStyle newHighlightingStyle) { 
			// Detaching from the old style stops its changes from refreshing this control and
			// drops the reference its event holds to this control.
			if (oldHighlightingStyle != null)
				oldHighlightingStyle.PropertyChanged -= OnHighlightingStylePropertyChanged;
			if (newHighlightingStyle != null)
				newHighlightingStyle.PropertyChanged += OnHighlightingStylePropertyChanged;
		}

		/// <summary>
		/// Resolution order: the style's own Background if the style allows background editing and
		/// one is set. Otherwise, if the style is the registry's line-numbers or indicator-margin
		/// style, that margin's resource brush is used, or ControlBrush if the resource is missing.
		/// Otherwise the plain-text background is used, and finally the base value.
		/// </summary>
		private static object CoerceBackgroundValue(DependencyObject dependencyObject, object baseValue) {
			// Coerce to the preview style if necessary
			TextStylePreview textStylePreview = (TextStylePreview)dependencyObject;
			IHighlightingStyleRegistry style = AmbientHighlightingStyleRegistry.Instance;
			IHighlightingStyle plainTextStyle = style[DisplayItemClassificationTypes.PlainText];

			if ((textStylePreview.HighlightingStyle != null) && textStylePreview.HighlightingStyle.IsBackgroundEditable) {
				if (textStylePreview.HighlightingStyle.Background != null)
					return textStylePreview.HighlightingStyle.Background;

				IHighlightingStyle lineNumbersStyle = style[DisplayItemClassificationTypes.LineNumbers];
				// Identity comparison: a different object carrying the same values as the
				// line-numbers style will not take the margin brush.
				if (object.ReferenceEquals(lineNumbersStyle, textStylePreview.HighlightingStyle)) {
					Brush lineNumberBrush = textStylePreview.TryFindResource(SyntaxEditorCommonDictionary.LineNumberMarginBackgroundBrushKey) as Brush;
					if (lineNumberBrush == null)
						lineNumberBrush = SystemColors.ControlBrush;
					return lineNumberBrush;
				}

				IHighlightingStyle indicatorMarginStyle = style[DisplayItemClassificationTypes.IndicatorMargin];
				if (object.ReferenceEquals(indicatorMarginStyle, textStylePreview.HighlightingStyle)) {
					Brush indicatorMarginBrush = textStylePreview.TryFindResource(SyntaxEditorCommonDictionary.IndicatorMarginBackgroundBrushKey) as Brush;
					if (indicatorMarginBrush == null)
						indicatorMarginBrush = SystemColors.ControlBrush;
					return indicatorMarginBrush;
				}
			}

			// Also reached when HighlightingStyle is null or its background is not editable.
			if ((plainTextStyle != null) && (plainTextStyle.Background != null))
				return plainTextStyle.Background;
			return baseValue;
		}

		/// <summary>
		/// Refreshes everything on any property change, whatever the property name.
		/// </summary>
		private void OnHighlightingStylePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			UpdateVisualProperties();
		}

		private static void OnHighlightingStyleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e) {
			// Update visual properties and hook up the style
			TextStylePreview textStylePreview = (TextStylePreview)dependencyObject;
			// Visuals are refreshed before the subscription is moved, so the new style is already
			// shown when its events start arriving.
			textStylePreview.UpdateVisualProperties();
			textStylePreview.OnHighlightingStyleChanged(e.OldValue as IHighlightingStyle, e.NewValue as IHighlightingStyle);
		}

		/// <summary>
		/// Called when visual properties should be updated.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private void UpdateVisualProperties() {
			IHighlightingStyleRegistry style = AmbientHighlightingStyleRegistry.Instance;
			IHighlightingStyle plainTextStyle = style[DisplayItemClassificationTypes.PlainText];

			// Re-runs CoerceBackgroundValue because the style's Background may have changed. This
			// happens before the template check, so the background updates even without a
			// template.
			CoerceValue(BackgroundProperty);

			TextBlock textBlock = this.GetTemplateChild(textBlockName) as TextBlock;
			if (textBlock == null)
				return;

			// Foreground color
			Brush textBlockForegroundBrush = Foreground;
			// With no style, plain-text foreground wins over the control's Foreground. An editable
			// style uses its own brush, then plain text, then Foreground. A non-editable
			// foreground always shows GrayTextBrush, whatever brush the style holds.
			if (this.HighlightingStyle == null) {
				if ((plainTextStyle != null) && (plainTextStyle.Foreground != null))
					textBlockForegroundBrush = plainTextStyle.Foreground;
			}
			else if (this.HighlightingStyle.IsForegroundEditable) {
				if (this.HighlightingStyle.Foreground != null)
					textBlockForegroundBrush = this.HighlightingStyle.Foreground;
				else if ((plainTextStyle != null) && (plainTextStyle.Foreground != null))
					textBlockForegroundBrush = plainTextStyle.Foreground;
			} 
			else
				textBlockForegroundBrush = SystemColors.GrayTextBrush;
			textBlock.Foreground = textBlockForegroundBrush;

			string fontFamilyName;
			FontFamily fontFamily = FontFamily;
			if ((this.HighlightingStyle != null) && (this.HighlightingStyle.FontFamilyName != null))
				fontFamilyName = this.HighlightingStyle.FontFamilyName;
			else if ((plainTextStyle != null) && (plainTextStyle.FontFamilyName != null))
				fontFamilyName = plainTextStyle.FontFamilyName;
			else
				fontFamilyName = null;
			if (fontFamilyName == null) {
				textBlock.FontFamily = fontFamily;
			}
			else {
				// Case-sensitive ordinal match on Source: "consolas" will not match "Consolas". If
				// nothing matches, the control's FontFamily is kept.
				foreach (FontFamily fontFamilyToCheck in Fonts.SystemFontFamilies) {
					if (string.CompareOrdinal(fontFamilyToCheck.Source, fontFamilyName) == 0) {
						fontFamily = fontFamilyToCheck;
						break;
					}
				}
				textBlock.FontFamily = fontFamily;
			}

			// Font size
			double fontSize = this.FontSize;
			// Style sizes are points, converted to device-independent units with 96/72: 10pt
			// becomes 13.33. Zero or negative sizes fall through, and no editability flag is
			// checked here.
			if ((this.HighlightingStyle != null) && (this.HighlightingStyle.FontSize > 0))
				fontSize = this.HighlightingStyle.FontSize * 96.0f  / 72.0f;
			else if ((plainTextStyle != null) && (plainTextStyle.FontSize > 0))
				fontSize = plainTextStyle.FontSize * 96.0f  / 72.0f;
			textBlock.FontSize = fontSize;

			// Bold text
			bool bold;

			// A style's Bold is used only when it has a value and IsBoldEditable is true;
			// otherwise plain text decides, and otherwise the text is not bold.
			if (this.HighlightingStyle == null) {
				if ((plainTextStyle != null) && plainTextStyle.Bold.HasValue)
					bold = plainTextStyle.Bold.Value;
				else
					bold = false;
			}
			else if ((this.HighlightingStyle.Bold.HasValue) && this.HighlightingStyle.IsBoldEditable)
				bold = this.HighlightingStyle.Bold.Value;
			else if ((plainTextStyle != null) && plainTextStyle.Bold.HasValue)
				bold = plainTextStyle.Bold.Value;
			else
				bold = false;
			textBlock.FontWeight = (bold ? FontWeights.Bold : FontWeights.Normal);

			// Italic text
			bool italic;
			// Same precedence as bold, governed by IsItalicEditable.
			if (this.HighlightingStyle == null) {
				if ((plainTextStyle != null) && plainTextStyle.Italic.HasValue)
					italic = plainTextStyle.Italic.Value;
				else
					italic = false;
			}
			else if ((this.HighlightingStyle.Italic.HasValue) && this.HighlightingStyle.IsItalicEditable)
				italic = this.HighlightingStyle.Italic.Value;
			else if ((plainTextStyle != null) && plainTextStyle.Italic.HasValue)
				italic = plainTextStyle.Italic.Value;
			else
				italic = false;
			textBlock.FontStyle = (italic ? FontStyles.Italic : FontStyles.Normal);

			// Text decorations
			TextDecorationCollection textDecorationCollection;

			// A null style yields an empty collection, so any earlier decorations are removed.
			if (this.HighlightingStyle == null)
				textDecorationCollection = new TextDecorationCollection();
			else
				textDecorationCollection = Highlighting.Implementation.HighlightingStyle.GetTextDecorations(this.HighlightingStyle);

			// Clearing first keeps decorations from a previous style from piling up; a null
			// collection from GetTextDecorations leaves the TextBlock undecorated.
			textBlock.TextDecorations.Clear();
			if (textDecorationCollection != null) {
				foreach (TextDecoration textDecoration in textDecorationCollection) 
					textBlock.TextDecorations.Add(textDecoration);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="IHighlightingStyle" /> that is previewed.
		/// </summary>
		/// <value>The <see cref="IHighlightingStyle" /> that is previewed.</value>
		public IHighlightingStyle HighlightingStyle {
			get { return (IHighlightingStyle)GetValue(HighlightingStyleProperty); }
			set { SetValue(HighlightingStyleProperty, value); }
		}
	
		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"></see>. In simplest terms, this means the method is called just before a UI element displays in an application.
		/// </summary>
		public override void OnApplyTemplate() {
			// The base call comes first so the template child exists when UpdateVisualProperties
			// looks it up.
			base.OnApplyTemplate();

			// Update now that we have a template
			UpdateVisualProperties();
		}
	}
}
