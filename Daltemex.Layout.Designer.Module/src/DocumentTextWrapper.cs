/*
 * Binds the formatting state of the TextWrapper base to the text selection of a
 * DocumentZoneEditor, in both directions. On each selection change, UpdateState copies font, size,
 * weight, style, colour, alignment and underline from the selection into the base properties,
 * using null or false where the selection mixes values. The On...Changed overrides push a changed
 * property back onto the selection with ApplyPropertyValue, or onto the editor itself. The
 * subscription goes through a private WeakEventManager, so the editor's event holds no strong
 * reference to the wrapper.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Daltemex.Presentation.Design
{
    public sealed class DocumentTextWrapper : TextWrapper, IWeakEventListener
    {
        /// <summary>
        /// Routes the editor's TextSelectionChanged through WPF's weak event pattern;
        /// StartListening hooks the real event when an editor gets its first listener, and
        /// StopListening unhooks it after the last one.
        /// </summary>
        private sealed class TextSelectionWeakEventManager : WeakEventManager
        {
            /// <summary>
            /// Returns the instance registered for this manager type, creating and registering it
            /// on first use so AddListener and RemoveListener share one manager.
            /// </summary>
            private static TextSelectionWeakEventManager CurrentManager
            {
                get
                {
                    Type managerType = typeof(TextSelectionWeakEventManager);
                    var manager = (TextSelectionWeakEventManager)GetCurrentManager(managerType);
                    if (manager == null)
                    {
                        manager = new TextSelectionWeakEventManager();
                        SetCurrentManager(managerType, manager);
                    }
                    return manager;
                }
            }

            protected override void StartListening(object source)
            {
                Controls.DocumentZoneEditor editor = source as Controls.DocumentZoneEditor;
                editor.TextSelectionChanged += editor_TextSelectionChanged;
            }

            /// <summary>
            /// DeliverEvent passes the event to each listener still alive; for the wrapper that
            /// ends in ReceiveWeakEvent.
            /// </summary>
            private void editor_TextSelectionChanged(Object sender, System.EventArgs e)
            {
                DeliverEvent(sender, e);
            }

            protected override void StopListening(object source)
            {
                Controls.DocumentZoneEditor editor = source as Controls.DocumentZoneEditor;
                editor.TextSelectionChanged -= editor_TextSelectionChanged;
            }

            public static void AddListener(Controls.DocumentZoneEditor zoneEditor, IWeakEventListener listener)
            {
                CurrentManager.ProtectedAddListener(zoneEditor, listener);
            }

            public static void RemoveListener(Controls.DocumentZoneEditor zoneEditor, IWeakEventListener listener)
            {
                CurrentManager.ProtectedRemoveListener(zoneEditor, listener);
            }
        }

        public Daltemex.Presentation.Design.Controls.DocumentZoneEditor Editor { get; private set; }

        /// <summary>
        /// Editor must be set first because UpdateState reads Editor.TextSelection; the closing
        /// call loads the state from whatever is selected before any selection change fires.
        /// </summary>
        public DocumentTextWrapper(Daltemex.Presentation.Design.Controls.DocumentZoneEditor editor)
        {
            Editor = editor;
            IsEnabled = true;
            CanSetUnderlineTextDecoration = true;
            TextSelectionWeakEventManager.AddListener(editor, this);
            this.UpdateState();
        }

        private void editor_TextSelectionChanged(Object sender, System.EventArgs e)
        {
            this.UpdateState();
        }

        public void ToggleBullet()
        {
            // When the selection has mixed sizes, GetTextProperty returns null, so the size at the
            // start of the selection is used.
            TextSelection textSelection = this.Editor.TextSelection;
            var fontSize = GetTextProperty(textSelection, TextElement.FontSizeProperty) as double?
                ?? (double)new TextRange(textSelection.Start, textSelection.Start).GetPropertyValue(TextElement.FontSizeProperty);
            this.Editor.ToggleBullet(fontSize);
        }

        public void ToggleNumbering()
        {
            this.Editor.ToggleNumbering();
        }

        /// <summary>
        /// Copies the selection's formatting into the base properties between BeginInternalUpdate
        /// and EndInternalUpdate; a property that differs across the selection gives null, or false
        /// for bold and italic.
        /// </summary>
        private void UpdateState()
        {
            TextSelection textSelection = this.Editor.TextSelection;
            BeginInternalUpdate();
            FontFamily = GetTextProperty(textSelection, TextElement.FontFamilyProperty) as FontFamily;
            object value = GetTextProperty(textSelection, TextElement.FontSizeProperty);
            FontSize = (value != null) ? (double?)value : null;
            value = GetTextProperty(textSelection, TextElement.FontWeightProperty);
            // Only exactly Bold counts, so SemiBold or ExtraBold text reports false, just like a
            // mixed selection.
            FontBold = (value != null && (FontWeight)value == FontWeights.Bold);
            value = GetTextProperty(textSelection, TextElement.FontStyleProperty);
            FontItalic = (value != null && (FontStyle)value == FontStyles.Italic);
            Foreground = GetTextProperty(textSelection, TextElement.ForegroundProperty) as Brush;
            // The nullable cast yields null when the selected paragraphs have different
            // alignments.
            TextAlignment = (System.Windows.TextAlignment?)GetTextProperty(textSelection, Block.TextAlignmentProperty);
            // Vertical alignment is held by the editor as a whole, not by the selected text.
            VerticalAlignment = this.Editor.TextVerticalAlignment;
            HasUnderlineTextDecoration = GetHasUnderlineTextDecoration(textSelection);
            EndInternalUpdate();
        }

        /// <summary>
        /// TextSelection returns DependencyProperty.UnsetValue when the property differs across the
        /// selection; mapping it to null lets callers use as-casts and null checks.
        /// </summary>
        private object GetTextProperty(TextSelection textSelection, DependencyProperty property)
        {
            object value = textSelection.GetPropertyValue(property);
            if (value == DependencyProperty.UnsetValue)
            {
                return null;
            }
            return value;
        }

        /// <summary>
        /// A mixed selection gives UnsetValue instead of a collection, so the as-cast yields null
        /// and the result is false; otherwise any decoration at the underline location counts.
        /// </summary>
        private bool GetHasUnderlineTextDecoration(TextSelection textSelection)
        {
            var textDecorations = textSelection.GetPropertyValue(TextBlock.TextDecorationsProperty) as TextDecorationCollection;
            if (textDecorations != null)
            {
                bool underline = textDecorations.Any(d => d.Location == TextDecorationLocation.Underline);
                return underline;
            }
            return false;
        }

        /// <summary>
        /// A null new value is ignored, leaving the editor's setting in place;
        /// OnTextAlignmentChanged and OnFontSizeChanged follow the same rule.
        /// </summary>
        protected override void OnVerticalAlignmentChanged(VerticalAlignment? newValue, VerticalAlignment? oldValue)
        {
            if (newValue.HasValue)
            {
                this.Editor.TextVerticalAlignment = newValue.Value;
            }
        }

        protected override void OnTextAlignmentChanged(System.Windows.TextAlignment? newValue, System.Windows.TextAlignment? oldValue)
        {
            if (newValue.HasValue)
            {
                this.Editor.TextSelection.ApplyPropertyValue(Block.TextAlignmentProperty, newValue.Value);
            }
        }

        /// <summary>
        /// Clearing bold writes FontWeights.Normal over the whole selection, replacing weights such
        /// as SemiBold as well.
        /// </summary>
        protected override void OnFontBoldChanged(bool newValue, bool oldValue)
        {
            if (newValue)
            {
                this.Editor.TextSelection.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeights.Bold);
            }
            else
            {
                this.Editor.TextSelection.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeights.Normal);
            }
        }

        protected override void OnFontFamilyChanged(FontFamily newValue, FontFamily oldValue)
        {
            this.Editor.TextSelection.ApplyPropertyValue(TextElement.FontFamilyProperty, newValue);
        }

        protected override void OnFontItalicChanged(bool newValue, bool oldValue)
        {
            if (newValue)
            {
                this.Editor.TextSelection.ApplyPropertyValue(TextElement.FontStyleProperty, FontStyles.Italic);
            }
            else
            {
                this.Editor.TextSelection.ApplyPropertyValue(TextElement.FontStyleProperty, FontStyles.Normal);
            }
        }

        protected override void OnFontSizeChanged(double? newValue, double? oldValue)
        {
            if (newValue.HasValue)
            {
                this.Editor.TextSelection.ApplyPropertyValue(TextElement.FontSizeProperty, newValue.Value);
            }
        }

        protected override void OnLineSpacingChanged(double? newValue, double? oldValue)
        {

        }

        /// <summary>
        /// Neither value is passed on, so the same editor call is made whether the underline was
        /// set or cleared.
        /// </summary>
        protected override void OnHasUnderlineTextDecorationChanged(bool newValue, bool oldValue)
        {
            this.Editor.ApplyUnderlineTextDecoration();
        }

        protected override void OnForegroundChanged(Brush newValue, Brush oldValue)
        {
            this.Editor.TextSelection.ApplyPropertyValue(TextElement.ForegroundProperty, newValue);
        }

        /// <summary>
        /// Returning true marks the event as handled; events from any other manager type are not
        /// recognised and return false.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(TextSelectionWeakEventManager))
            {
                this.editor_TextSelectionChanged(sender, e);
                return true;
            }
            return false;
        }
    }
}
