/*
 * Holds the text formatting of some target as WPF dependency properties and turns user edits of
 * them into calls to protected virtual hooks. Each formatting property is registered with a static
 * change callback; the callback does nothing while IsUpdating is true, and otherwise calls the
 * matching On...Changed method, which a subclass overrides to write the value to its real target.
 * A subclass loads state by calling BeginInternalUpdate, assigning the properties, then
 * EndInternalUpdate, so a load does not echo back as an edit. The CanSet flags and IsEnabled have
 * no callbacks and only report capability. GetProperty and its typed forms reduce a set of objects
 * to one shared value or null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// Base for objects that show the text settings of a selection and push user edits back.
    /// Subclasses read state inside BeginInternalUpdate/EndInternalUpdate so that loading values
    /// does not fire the On...Changed hooks and reapply them.
    /// </summary>
    public abstract class TextWrapper : DependencyObject
    {
        /// <summary>
        /// Upper bound for FontSize accepted by ValidateFontSizeProperty.
        /// </summary>
        private const int MAX_FONTSIZE_USERDEFINED = 2048;
        /// <summary>
        /// Has no change callback, so setting it only stores the flag. The default is false, so a
        /// subclass has to set it true, as DocumentTextWrapper does in its constructor.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(TextWrapper), new UIPropertyMetadata(false));
        /// <summary>
        /// The default is null. Outside an internal update, the callback hands the new and old
        /// brushes to OnForegroundChanged, so an override can receive null.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextWrapper), new UIPropertyMetadata(null, new PropertyChangedCallback(TextWrapper.ForegroundPropertyChanged)));
        /// <summary>
        /// The default is null, the same as for Foreground, so an override of OnFontFamilyChanged
        /// must accept a null family.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(TextWrapper), new UIPropertyMetadata(null, new PropertyChangedCallback(TextWrapper.FontFamilyPropertyChanged)));
        /// <summary>
        /// Null means no single size applies, as when a selection mixes sizes; non-null values must
        /// lie in 1 to 2048.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double?), typeof(TextWrapper), new UIPropertyMetadata(null, new PropertyChangedCallback(TextWrapper.FontSizePropertyChanged)), new ValidateValueCallback(TextWrapper.ValidateFontSizeProperty));
        /// <summary>
        /// WPF runs a PropertyChangedCallback only when the effective value really changes, so
        /// setting FontBold to true twice calls OnFontBoldChanged once.
        /// </summary>
        public static readonly DependencyProperty FontBoldProperty = DependencyProperty.Register("FontBold", typeof(bool), typeof(TextWrapper), new UIPropertyMetadata(false, new PropertyChangedCallback(TextWrapper.FontBoldPropertyChanged)));
        /// <summary>
        /// Same pattern as FontBold. A mixed selection cannot be shown here, because the type is a
        /// plain bool rather than a nullable.
        /// </summary>
        public static readonly DependencyProperty FontItalicProperty = DependencyProperty.Register("FontItalic", typeof(bool), typeof(TextWrapper), new UIPropertyMetadata(false, new PropertyChangedCallback(TextWrapper.FontItalicPropertyChanged)));
        /// <summary>
        /// Plain bool with a false default. Its callback is the only one that checks the cast
        /// result for null.
        /// </summary>
        public static readonly DependencyProperty HasUnderlineTextDecorationProperty = DependencyProperty.Register("HasUnderlineTextDecoration", typeof(bool), typeof(TextWrapper), new UIPropertyMetadata(false, new PropertyChangedCallback(TextWrapper.HasUnderlineTextDecorationPropertyChanged)));
        /// <summary>
        /// The type is nullable and the default is null, so "no common alignment" can be stored and
        /// sent to the hook as a value without HasValue.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(System.Windows.TextAlignment?), typeof(TextWrapper), new UIPropertyMetadata(null, new PropertyChangedCallback(TextWrapper.TextAlignmentPropertyChanged)));
        /// <summary>
        /// Also nullable with a null default. DocumentTextWrapper fills it from the editor itself
        /// rather than from the selection.
        /// </summary>
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(System.Windows.VerticalAlignment?), typeof(TextWrapper), new UIPropertyMetadata(null, new PropertyChangedCallback(TextWrapper.VerticalAlignmentPropertyChanged)));
        /// <summary>
        /// None of the CanSet flags has a callback, and this class never reads them. The
        /// On...Changed hooks run whether the matching flag is true or false.
        /// </summary>
        public static readonly DependencyProperty CanSetForegroundProperty = DependencyProperty.Register("CanSetForeground", typeof(bool), typeof(TextWrapper), new UIPropertyMetadata(true));
        public static readonly DependencyProperty CanSetFontFamilyProperty = DependencyProperty.Register("CanSetFontFamily", typeof(bool), typeof(TextWrapper), new UIPropertyMetadata(true));
        public static readonly DependencyProperty CanSetFontSizeProperty = DependencyProperty.Register("CanSetFontSize", typeof(bool), typeof(TextWrapper), new UIPropertyMetadata(true));
        public static readonly DependencyProperty CanSetFontBoldProperty = DependencyProperty.Register("CanSetFontBold", typeof(bool), typeof(TextWrapper), new UIPropertyMetadata(true));
        public static readonly DependencyProperty CanSetFontItalicProperty = DependencyProperty.Register("CanSetFontItalic", typeof(bool), typeof(TextWrapper), new UIPropertyMetadata(true));
        /// <summary>
        /// Unlike the other CanSet flags this one defaults to false, so underline stays off until a
        /// subclass enables it.
        /// </summary>
        public static readonly DependencyProperty CanSetUnderlineTextDecorationProperty = DependencyProperty.Register("CanSetUnderlineTextDecoration", typeof(bool), typeof(TextWrapper), new UIPropertyMetadata(false));
        public static readonly DependencyProperty CanSetTextAlignmentProperty = DependencyProperty.Register("CanSetTextAlignment", typeof(bool), typeof(TextWrapper), new UIPropertyMetadata(true));
        public static readonly DependencyProperty CanSetVerticalAlignmentProperty = DependencyProperty.Register("CanSetVerticalAlignment", typeof(bool), typeof(TextWrapper), new UIPropertyMetadata(true));
        /// <summary>
        /// The default must fit the double? type; LineSpacingPropertyChanged is empty, so changes
        /// here call no hook.
        /// </summary>
        public static readonly DependencyProperty LineSpacingProperty = DependencyProperty.Register("LineSpacing", typeof(double?), typeof(TextWrapper), new UIPropertyMetadata(50.0, new PropertyChangedCallback(TextWrapper.LineSpacingPropertyChanged)));

        /// <summary>
        /// True while a subclass copies state in; each change callback checks it and skips its
        /// hook.
        /// </summary>
        protected bool IsUpdating { get; private set; }
        /// <summary>
        /// Unlike the CanSet wrappers, this setter is public, so any caller may enable or disable
        /// the wrapper.
        /// </summary>
        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        public FontFamily FontFamily
        {
            get { return (FontFamily)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        /// <summary>
        /// SetValue runs ValidateFontSizeProperty before it stores anything. A value outside the
        /// range makes SetValue throw ArgumentException, and then neither the stored value nor the
        /// hook changes.
        /// </summary>
        public double? FontSize
        {
            get { return (double?)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public bool FontBold
        {
            get { return (bool)GetValue(FontBoldProperty); }
            set { SetValue(FontBoldProperty, value); }
        }

        public bool FontItalic
        {
            get { return (bool)GetValue(FontItalicProperty); }
            set { SetValue(FontItalicProperty, value); }
        }

        public bool HasUnderlineTextDecoration
        {
            get { return (bool)GetValue(HasUnderlineTextDecorationProperty); }
            set { SetValue(HasUnderlineTextDecorationProperty, value); }
        }

        public System.Windows.TextAlignment? TextAlignment
        {
            get { return (System.Windows.TextAlignment?)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        public System.Windows.VerticalAlignment? VerticalAlignment
        {
            get { return (System.Windows.VerticalAlignment?)GetValue(VerticalAlignmentProperty); }
            set { SetValue(VerticalAlignmentProperty, value); }
        }

        public bool CanSetForeground
        {
            get { return (bool)GetValue(CanSetForegroundProperty); }
            // The setter is protected, so through this CLR property only subclasses change the
            // flag. The same pattern is used for every CanSet property below.
            protected set { SetValue(CanSetForegroundProperty, value); }
        }

        public bool CanSetFontFamily
        {
            get { return (bool)GetValue(CanSetFontFamilyProperty); }
            protected set { SetValue(CanSetFontFamilyProperty, value); }
        }

        public bool CanSetFontSize
        {
            get { return (bool)GetValue(CanSetFontSizeProperty); }
            protected set { SetValue(CanSetFontSizeProperty, value); }
        }

        public bool CanSetFontBold
        {
            get { return (bool)GetValue(CanSetFontBoldProperty); }
            protected set { SetValue(CanSetFontBoldProperty, value); }
        }

        public bool CanSetFontItalic
        {
            get { return (bool)GetValue(CanSetFontItalicProperty); }
            protected set { SetValue(CanSetFontItalicProperty, value); }
        }

        public bool CanSetUnderlineTextDecoration
        {
            get { return (bool)GetValue(CanSetUnderlineTextDecorationProperty); }
            protected set { SetValue(CanSetUnderlineTextDecorationProperty, value); }
        }

        public bool CanSetTextAlignment
        {
            get { return (bool)GetValue(CanSetTextAlignmentProperty); }
            protected set { SetValue(CanSetTextAlignmentProperty, value); }
        }

        public bool CanSetVerticalAlignment
        {
            get { return (bool)GetValue(CanSetVerticalAlignmentProperty); }
            protected set { SetValue(CanSetVerticalAlignmentProperty, value); }
        }

        /// <summary>
        /// The setter stores the value and fires the empty LineSpacing callback, so assigning it
        /// has no effect beyond the stored number.
        /// </summary>
        public double? LineSpacing
        {
            get { return (double?)GetValue(LineSpacingProperty); }
            set { SetValue(LineSpacingProperty, value); }
        }

        /// <summary>
        /// Not reentrant: a second call before EndInternalUpdate throws. EndInternalUpdate must
        /// follow, or every later user change is ignored.
        /// </summary>
        protected void BeginInternalUpdate()
        {
            // This check makes a nested load fail at once instead of letting the inner
            // EndInternalUpdate clear the flag while the outer load is still assigning values.
            if (this.IsUpdating)
            {
                throw new System.InvalidOperationException("Already editing.");
            }
            // This is set before any property assignment, so each callback triggered by the load
            // sees true and skips its hook.
            this.IsUpdating = true;
        }

        protected void EndInternalUpdate()
        {
            // Nothing checks that BeginInternalUpdate came first. A call on its own simply leaves
            // the flag false.
            this.IsUpdating = false;
        }

        /// <summary>
        /// Null passes; otherwise 1 to 2048 inclusive, so 0.5 or 4096 is refused before the value
        /// is stored.
        /// </summary>
        private static bool ValidateFontSizeProperty(object value)
        {
            // The stored value is either a boxed double or null. Unboxing to double? accepts both.
            double? size = (double?)value;
            // Worked cases: null gives true; 12 gives true; 2048 gives true because the bound is
            // inclusive; 0.5 and 4096 give false. The int constant is widened to 2048.0 for the
            // comparison.
            return !size.HasValue ? true : size.Value >= 1.0 && size.Value <= MAX_FONTSIZE_USERDEFINED;
        }

        /// <summary>
        /// Returns the value shared by every item, or null when there are no items, the first
        /// item's value is null, or any item differs. Values count as equal by reference or by
        /// Equals.
        /// </summary>
        protected object GetProperty(IEnumerable<DependencyObject> items, DependencyProperty property)
        {
          // FirstOrDefault returns null for an empty sequence, which is how "no items" becomes
          // null. The sequence is read twice, here and in the loop, so it should yield the same
          // items both times.
          DependencyObject item = items.FirstOrDefault();
          if (item == null)
          {
            return null;
          }
          // The value goes through the virtual GetPropertyValue, so an override changes both what
          // is read and what is compared.
          object firstValue = this.GetPropertyValue(item, property);
          // A null first value ends the search early. For example, values [null, null] give null,
          // the same result as mixed values.
          if (firstValue == null)
          {
            return null;
          }
          // Every later item is compared with the first. For example, [12, 12, 12] returns 12,
          // while [12, 14, 12] returns null as soon as 14 is read.
          foreach (DependencyObject otherItem in items.Skip(1))
          {
            object otherValue = this.GetPropertyValue(otherItem, property);
            // Two boxed 12.0 values are different objects, so ReferenceEquals fails and Equals
            // decides. ReferenceEquals only short-cuts shared instances. A later null always
            // differs here, because the first value is known to be non-null.
            if (!object.ReferenceEquals(firstValue, otherValue) && !firstValue.Equals(otherValue))
            {
              return null;
            }
          }
          return firstValue;
        }

        /// <summary>
        /// Subclasses may override this to read values another way than a plain GetValue.
        /// </summary>
        protected virtual object GetPropertyValue(DependencyObject item, DependencyProperty property)
        {
            // The base form reads the effective value of the property on each item.
            return item.GetValue(property);
        }

        protected T GetReferenceProperty<T>(IEnumerable<DependencyObject> items, DependencyProperty property) where T : class
        {
            // The "as" cast turns both "no common value" and "a value of another type" into null,
            // and a caller cannot tell the two apart.
            return this.GetProperty(items, property) as T;
        }

        /// <summary>
        /// Null from GetProperty gives an empty nullable; otherwise the value is unboxed, so it
        /// must really be a T or the cast throws.
        /// </summary>
        protected T? GetStructProperty<T>(IEnumerable<DependencyObject> items, DependencyProperty property) where T : struct
        {
            object value = this.GetProperty(items, property);
            if (value != null)
            {
                return new T?((T)value);
            }
            // An empty nullable, so HasValue is false.
            return new T?();
        }

        private static void VerticalAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast result is used without a null check, as in the other callbacks apart from
            // the underline one; these properties are registered with TextWrapper as owner.
            TextWrapper wrapper = d as TextWrapper;
            // This guard is what keeps a subclass's own state load from being written back to its
            // target.
            if (!wrapper.IsUpdating)
            {
                // NewValue and OldValue are boxed alignments or null. Unboxing to the nullable
                // type handles both.
                wrapper.OnVerticalAlignmentChanged((System.Windows.VerticalAlignment?)e.NewValue, (System.Windows.VerticalAlignment?)e.OldValue);
            }
        }

        /// <summary>
        /// The base hook is empty, so a subclass that does not override it ignores user changes to
        /// this property.
        /// </summary>
        protected virtual void OnVerticalAlignmentChanged(System.Windows.VerticalAlignment? newValue, System.Windows.VerticalAlignment? oldValue)
        {
        }

        private static void TextAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextWrapper wrapper = d as TextWrapper;
            if (!wrapper.IsUpdating)
            {
                // Like the vertical alignment callback: the hook runs only outside an internal
                // update, and it can receive null.
                wrapper.OnTextAlignmentChanged((System.Windows.TextAlignment?)e.NewValue, (System.Windows.TextAlignment?)e.OldValue);
            }
        }

        protected virtual void OnTextAlignmentChanged(System.Windows.TextAlignment? newValue, System.Windows.TextAlignment? oldValue)
        {
        }

        private static void FontFamilyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextWrapper wrapper = d as TextWrapper;
            if (!wrapper.IsUpdating)
            {
                // The "as" casts let a null family through unchanged, so overrides must handle
                // null in both arguments.
                wrapper.OnFontFamilyChanged(e.NewValue as FontFamily, e.OldValue as FontFamily);
            }
        }

        protected virtual void OnFontFamilyChanged(FontFamily newValue, FontFamily oldValue)
        {
        }

        private static void ForegroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextWrapper wrapper = d as TextWrapper;
            if (!wrapper.IsUpdating)
            {
                wrapper.OnForegroundChanged(e.NewValue as Brush, e.OldValue as Brush);
            }
        }

        protected virtual void OnForegroundChanged(Brush newValue, Brush oldValue)
        {
        }

        private static void FontSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextWrapper wrapper = d as TextWrapper;
            if (!wrapper.IsUpdating)
            {
                // The new value has already passed validation, so it is either null or within 1 to
                // 2048.
                wrapper.OnFontSizeChanged((double?)e.NewValue, (double?)e.OldValue);
            }
        }

        /// <summary>
        /// Registered as the LineSpacing callback. It reads neither argument.
        /// </summary>
        private static void LineSpacingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        protected virtual void OnFontSizeChanged(double? newValue, double? oldValue)
        {
        }

        /// <summary>
        /// No callback in this class calls this hook, so an override of it is not reached through
        /// the LineSpacing property.
        /// </summary>
        protected virtual void OnLineSpacingChanged(double? newValue, double? oldValue)
        {
        }

        private static void FontBoldPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextWrapper wrapper = d as TextWrapper;
            if (!wrapper.IsUpdating)
            {
                // Unboxing to bool cannot meet null here, because the property type is a
                // non-nullable bool with a false default.
                wrapper.OnFontBoldChanged((bool)e.NewValue, (bool)e.OldValue);
            }
        }

        protected virtual void OnFontBoldChanged(bool newValue, bool oldValue)
        {
        }

        private static void FontItalicPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextWrapper wrapper = d as TextWrapper;
            if (!wrapper.IsUpdating)
            {
                // Same pattern as bold: the hook is skipped while IsUpdating is true.
                wrapper.OnFontItalicChanged((bool)e.NewValue, (bool)e.OldValue);
            }
        }

        protected virtual void OnFontItalicChanged(bool newValue, bool oldValue)
        {
        }

        private static void HasUnderlineTextDecorationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextWrapper wrapper = d as TextWrapper;
            // If d is not a TextWrapper, this callback does nothing instead of throwing.
            if (wrapper != null)
            {
                if (!wrapper.IsUpdating)
                {
                    // Both the new and the old value are passed, so an override can see which way
                    // the underline changed.
                    wrapper.OnHasUnderlineTextDecorationChanged((bool)e.NewValue, (bool)e.OldValue);
                }
            }
        }

        /// <summary>
        /// The base hook is empty. A subclass that supports underline overrides it and sets
        /// CanSetUnderlineTextDecoration to true.
        /// </summary>
        protected virtual void OnHasUnderlineTextDecorationChanged(bool newValue, bool oldValue)
        {
        }
    }
}
