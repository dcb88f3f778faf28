using System.Windows;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Themes
{
	/// <summary>
	/// Provides a common <see cref="ResourceDictionary"/> for styling the parent <see cref="SyntaxEditor"/>.
	/// </summary>
	public abstract class SyntaxEditorCommonDictionary : SyntaxEditorBaseDictionary
	{
		private static ComponentResourceKey editorViewBackgroundBrushKey;
		private static ComponentResourceKey editorViewBorderBrushKey;
		private static ComponentResourceKey editorViewCaretBrushKey;
		private static ComponentResourceKey editorViewSelectionBackgroundActiveBrushKey;
		private static ComponentResourceKey editorViewSelectionBackgroundInactiveBrushKey;
		private static ComponentResourceKey editorViewSelectionBorderActiveBrushKey;
		private static ComponentResourceKey editorViewSelectionBorderInactiveBrushKey;
		private static ComponentResourceKey editorViewSplitterHorizontalBackgroundBrushKey;
		private static ComponentResourceKey editorViewSplitterVerticalBackgroundBrushKey;
		private static ComponentResourceKey indicatorMarginBackgroundBrushKey;
		private static ComponentResourceKey lineNumberMarginBackgroundBrushKey;
		private static ComponentResourceKey lineNumberMarginForegroundBrushKey;
		private static ComponentResourceKey outliningMarginBackgroundBrushKey;
		private static ComponentResourceKey rulerMarginBackgroundBrushKey;
		private static ComponentResourceKey rulerMarginBorderBrushKey;
		private static ComponentResourceKey rulerMarginForegroundBrushKey;
		private static ComponentResourceKey scrollBarTrayButtonBackgroundCheckedBrushKey;
		private static ComponentResourceKey scrollBarTrayButtonBackgroundHoverBrushKey;
		private static ComponentResourceKey scrollBarTrayButtonBackgroundNormalBrushKey;
		private static ComponentResourceKey scrollBarTrayButtonBackgroundPressedBrushKey;
		private static ComponentResourceKey scrollBarTrayButtonBorderCheckedBrushKey;
		private static ComponentResourceKey scrollBarTrayButtonBorderHoverBrushKey;
		private static ComponentResourceKey scrollBarTrayButtonBorderNormalBrushKey;
		private static ComponentResourceKey scrollBarTrayButtonBorderPressedBrushKey;
		private static ComponentResourceKey scrollBarBlockBackgroundBrushKey;
		private static ComponentResourceKey scrollBarSplitterHorizontalBackgroundBrushKey;
		private static ComponentResourceKey scrollBarSplitterVerticalBackgroundBrushKey;
		private static ComponentResourceKey selectionMarginBackgroundBrushKey;
		private static ComponentResourceKey syntaxEditorBackgroundBrushKey;
		private static ComponentResourceKey syntaxEditorBackgroundReadOnlyBrushKey;
		private static ComponentResourceKey visibleWhitespaceForegroundBrushKey;
		private static ComponentResourceKey wordWrapGlyphMarginBackgroundBrushKey;
		private static ComponentResourceKey wordWrapGlyphMarginForegroundBrushKey;
		private static ComponentResourceKey scrollBarTrayButtonStyleKey;
		private static ComponentResourceKey scrollBarTrayPopupButtonStyleKey;
		private static ComponentResourceKey scrollBarTrayToggleButtonStyleKey;

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the background of the editor view.
		/// </summary>
		public static ResourceKey EditorViewBackgroundBrushKey {
			get {
				if (editorViewBackgroundBrushKey == null) editorViewBackgroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_EditorViewBackgroundBrushKey");
				return editorViewBackgroundBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the border of the editor view.
		/// </summary>
		public static ResourceKey EditorViewBorderBrushKey {
			get {
				if (editorViewBorderBrushKey == null) editorViewBorderBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_EditorViewBorderBrushKey");
				return editorViewBorderBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the caret in the editor view.
		/// </summary>
		public static ResourceKey EditorViewCaretBrushKey {
			get {
				if (editorViewCaretBrushKey == null) editorViewCaretBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_EditorViewCaretBrushKey");
				return editorViewCaretBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the active editor view's text selection background.
		/// </summary>
		public static ResourceKey EditorViewSelectionBackgroundActiveBrushKey {
			get {
				if (editorViewSelectionBackgroundActiveBrushKey == null) editorViewSelectionBackgroundActiveBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_EditorViewSelectionBackgroundActiveBrushKey");
				return editorViewSelectionBackgroundActiveBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the inactive editor view's text selection background.
		/// </summary>
		public static ResourceKey EditorViewSelectionBackgroundInactiveBrushKey {
			get {
				if (editorViewSelectionBackgroundInactiveBrushKey == null) editorViewSelectionBackgroundInactiveBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_EditorViewSelectionBackgroundInactiveBrushKey");
				return editorViewSelectionBackgroundInactiveBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the active editor view's text selection border.
		/// </summary>
		public static ResourceKey EditorViewSelectionBorderActiveBrushKey {
			get {
				if (editorViewSelectionBorderActiveBrushKey == null) editorViewSelectionBorderActiveBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_EditorViewSelectionBorderActiveBrushKey");
				return editorViewSelectionBorderActiveBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the inactive editor view's text selection border.
		/// </summary>
		public static ResourceKey EditorViewSelectionBorderInactiveBrushKey {
			get {
				if (editorViewSelectionBorderInactiveBrushKey == null) editorViewSelectionBorderInactiveBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_EditorViewSelectionBorderInactiveBrushKey");
				return editorViewSelectionBorderInactiveBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the background of the editor view's horizontal splitter.
		/// </summary>
		public static ResourceKey EditorViewSplitterHorizontalBackgroundBrushKey {
			get {
				if (editorViewSplitterHorizontalBackgroundBrushKey == null) editorViewSplitterHorizontalBackgroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_EditorViewSplitterHorizontalBackgroundBrushKey");
				return editorViewSplitterHorizontalBackgroundBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the background of the editor view's vertical splitter.
		/// </summary>
		public static ResourceKey EditorViewSplitterVerticalBackgroundBrushKey {
			get {
				if (editorViewSplitterVerticalBackgroundBrushKey == null) editorViewSplitterVerticalBackgroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_EditorViewSplitterVerticalBackgroundBrushKey");
				return editorViewSplitterVerticalBackgroundBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the background of the indicator margin.
		/// </summary>
		public static ResourceKey IndicatorMarginBackgroundBrushKey {
			get {
				if (indicatorMarginBackgroundBrushKey == null) indicatorMarginBackgroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_IndicatorMarginBackgroundBrushKey");
				return indicatorMarginBackgroundBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the foreground of the line number margin.
		/// </summary>
		public static ResourceKey LineNumberMarginForegroundBrushKey {
			get {
				if (lineNumberMarginForegroundBrushKey == null) lineNumberMarginForegroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_LineNumberMarginForegroundBrushKey");
				return lineNumberMarginForegroundBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the background of the line number margin.
		/// </summary>
		public static ResourceKey LineNumberMarginBackgroundBrushKey {
			get {
				if (lineNumberMarginBackgroundBrushKey == null) lineNumberMarginBackgroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_LineNumberMarginBackgroundBrushKey");
				return lineNumberMarginBackgroundBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the background of the outlining margin.
		/// </summary>
		public static ResourceKey OutliningMarginBackgroundBrushKey {
			get {
				if (outliningMarginBackgroundBrushKey == null) outliningMarginBackgroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_OutliningMarginBackgroundBrushKey");
				return outliningMarginBackgroundBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the background of the ruler margin.
		/// </summary>
		public static ResourceKey RulerMarginBackgroundBrushKey {
			get {
				if (rulerMarginBackgroundBrushKey == null) rulerMarginBackgroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_RulerMarginBackgroundBrushKey");
				return rulerMarginBackgroundBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the border of the ruler margin.
		/// </summary>
		public static ResourceKey RulerMarginBorderBrushKey {
			get {
				if (rulerMarginBorderBrushKey == null) rulerMarginBorderBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_RulerMarginBorderBrushKey");
				return rulerMarginBorderBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the foreground of the ruler margin.
		/// </summary>
		public static ResourceKey RulerMarginForegroundBrushKey {
			get {
				if (rulerMarginForegroundBrushKey == null) rulerMarginForegroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_RulerMarginForegroundBrushKey");
				return rulerMarginForegroundBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the button background if the scrollbar tray is checked.
		/// </summary>
		public static ResourceKey ScrollBarTrayButtonBackgroundCheckedBrushKey {
			get {
				if (scrollBarTrayButtonBackgroundCheckedBrushKey == null) scrollBarTrayButtonBackgroundCheckedBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_ScrollBarTrayButtonBackgroundCheckedBrushKey");
				return scrollBarTrayButtonBackgroundCheckedBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the button background if the cursor is hovering over the scrollbar tray.
		/// </summary>
		public static ResourceKey ScrollBarTrayButtonBackgroundHoverBrushKey {
			get {
				if (scrollBarTrayButtonBackgroundHoverBrushKey == null) scrollBarTrayButtonBackgroundHoverBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_ScrollBarTrayButtonBackgroundHoverBrushKey");
				return scrollBarTrayButtonBackgroundHoverBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the button background if the scrollbar tray is in its default state.
		/// </summary>
		public static ResourceKey ScrollBarTrayButtonBackgroundNormalBrushKey {
			get {
				if (scrollBarTrayButtonBackgroundNormalBrushKey == null) scrollBarTrayButtonBackgroundNormalBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_ScrollBarTrayButtonBackgroundNormalBrushKey");
				return scrollBarTrayButtonBackgroundNormalBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the button background if the scrollbar tray button is pressed.
		/// </summary>
		public static ResourceKey ScrollBarTrayButtonBackgroundPressedBrushKey {
			get {
				if (scrollBarTrayButtonBackgroundPressedBrushKey == null) scrollBarTrayButtonBackgroundPressedBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_ScrollBarTrayButtonBackgroundPressedBrushKey");
				return scrollBarTrayButtonBackgroundPressedBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the button border if the scrollbar tray is checked.
		/// </summary>
		public static ResourceKey ScrollBarTrayButtonBorderCheckedBrushKey {
			get {
				if (scrollBarTrayButtonBorderCheckedBrushKey == null) scrollBarTrayButtonBorderCheckedBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_ScrollBarTrayButtonBorderCheckedBrushKey");
				return scrollBarTrayButtonBorderCheckedBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the button border if the cursor is hovering over the scrollbar tray.
		/// </summary>
		public static ResourceKey ScrollBarTrayButtonBorderHoverBrushKey {
			get {
				if (scrollBarTrayButtonBorderHoverBrushKey == null) scrollBarTrayButtonBorderHoverBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_ScrollBarTrayButtonBorderHoverBrushKey");
				return scrollBarTrayButtonBorderHoverBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the button border if the scrollbar tray is in its default state.
		/// </summary>
		public static ResourceKey ScrollBarTrayButtonBorderNormalBrushKey {
			get {
				if (scrollBarTrayButtonBorderNormalBrushKey == null) scrollBarTrayButtonBorderNormalBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_ScrollBarTrayButtonBorderNormalBrushKey");
				return scrollBarTrayButtonBorderNormalBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the button border if the scrollbar tray button is pressed.
		/// </summary>
		public static ResourceKey ScrollBarTrayButtonBorderPressedBrushKey {
			get {
				if (scrollBarTrayButtonBorderPressedBrushKey == null) scrollBarTrayButtonBorderPressedBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_ScrollBarTrayButtonBorderPressedBrushKey");
				return scrollBarTrayButtonBorderPressedBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing a scrollbar block.
		/// </summary>
		public static ResourceKey ScrollBarBlockBackgroundBrushKey {
			get {
				if (scrollBarBlockBackgroundBrushKey == null) scrollBarBlockBackgroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_ScrollBarBlockBackgroundBrushKey");
				return scrollBarBlockBackgroundBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the background of the editor view scrollbar's horizontal splitter.
		/// </summary>
		public static ResourceKey ScrollBarSplitterHorizontalBackgroundBrushKey {
			get {
				if (scrollBarSplitterHorizontalBackgroundBrushKey == null) scrollBarSplitterHorizontalBackgroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_ScrollBarSplitterHorizontalBackgroundBrushKey");
				return scrollBarSplitterHorizontalBackgroundBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the background of the editor view scrollbar's vertical splitter.
		/// </summary>
		public static ResourceKey ScrollBarSplitterVerticalBackgroundBrushKey {
			get {
				if (scrollBarSplitterVerticalBackgroundBrushKey == null) scrollBarSplitterVerticalBackgroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_ScrollBarSplitterVerticalBackgroundBrushKey");
				return scrollBarSplitterVerticalBackgroundBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the background of the selection margin.
		/// </summary>
		public static ResourceKey SelectionMarginBackgroundBrushKey {
			get {
				if (selectionMarginBackgroundBrushKey == null) selectionMarginBackgroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_SelectionMarginBackgroundBrushKey");
				return selectionMarginBackgroundBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the background of the <see cref="SyntaxEditor"/>.
		/// </summary>
		public static ResourceKey SyntaxEditorBackgroundBrushKey {
			get {
				if (syntaxEditorBackgroundBrushKey == null) syntaxEditorBackgroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_SyntaxEditorBackgroundBrushKey");
				return syntaxEditorBackgroundBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the background of the <see cref="SyntaxEditor"/> when it is read-only.
		/// </summary>
		public static ResourceKey SyntaxEditorBackgroundReadOnlyBrushKey {
			get {
				if (syntaxEditorBackgroundReadOnlyBrushKey == null) syntaxEditorBackgroundReadOnlyBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_SyntaxEditorBackgroundReadOnlyBrushKey");
				return syntaxEditorBackgroundReadOnlyBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing visible whitespace.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "Whitespace")]
		public static ResourceKey VisibleWhitespaceForegroundBrushKey {
			get {
				if (visibleWhitespaceForegroundBrushKey == null) visibleWhitespaceForegroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_VisibleWhitespaceForegroundBrushKey");
				return visibleWhitespaceForegroundBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the background of the word wrap glyph margin.
		/// </summary>
		public static ResourceKey WordWrapGlyphMarginBackgroundBrushKey {
			get {
				if (wordWrapGlyphMarginBackgroundBrushKey == null) wordWrapGlyphMarginBackgroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_WordWrapGlyphMarginBackgroundBrushKey");
				return wordWrapGlyphMarginBackgroundBrushKey;
			}
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> for drawing the foreground of the word wrap glyph margin.
		/// </summary>
		public static ResourceKey WordWrapGlyphMarginForegroundBrushKey {
			get {
				if (wordWrapGlyphMarginForegroundBrushKey == null) wordWrapGlyphMarginForegroundBrushKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_WordWrapGlyphMarginForegroundBrushKey");
				return wordWrapGlyphMarginForegroundBrushKey;
			}
		}

		/// <summary>
		/// Returns the <see cref="Style"/> for the editor view splitter buttons.
		/// </summary>
		public static ResourceKey ScrollBarTrayButtonStyleKey {
			get {
				if (scrollBarTrayButtonStyleKey == null) scrollBarTrayButtonStyleKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_ScrollBarTrayButtonStyleKey");
				return scrollBarTrayButtonStyleKey;
			}
		}

		/// <summary>
		/// Returns the <see cref="Style"/> for the editor view splitter popup buttons.
		/// </summary>
		public static ResourceKey ScrollBarTrayPopupButtonStyleKey {
			get {
				if (scrollBarTrayPopupButtonStyleKey == null) scrollBarTrayPopupButtonStyleKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_ScrollBarTrayPopupButtonStyleKey");
				return scrollBarTrayPopupButtonStyleKey;
			}
		}

		/// <summary>
		/// Returns the <see cref="Style"/> for the editor view splitter toggle buttons.
		/// </summary>
		public static ResourceKey ScrollBarTrayToggleButtonStyleKey {
			get {
				if (scrollBarTrayToggleButtonStyleKey == null) scrollBarTrayToggleButtonStyleKey = new ComponentResourceKey(typeof(SyntaxEditor), "SyntaxEditorCommonDictionary_ScrollBarTrayToggleButtonStyleKey");
				return scrollBarTrayToggleButtonStyleKey;
			}
		}
	}
}
