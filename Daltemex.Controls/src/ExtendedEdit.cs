/*
 * Keeps a button's Content and a string InternalValue in step in both directions. A Content change
 * is turned into text, through ContentStringConverter's Convert when one is set or through
 * ToString otherwise, and stored in InternalValue. An InternalValue change goes back to Content
 * through ConvertBack, or as plain text. The shared _InternalUpdate flag is set around each write
 * so that neither side's change handler starts the reverse update. Replacing the converter
 * recomputes the text from the current Content.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Daltemex.Controls
{
    /// <summary>
    /// A subclass of "ButtonBase" whose content is shown and edited as a string, optionally through
    /// a converter set in "ContentStringConverter".
    /// </summary>
    public sealed class ExtendedEdit : ButtonBase
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="ExtendedEdit"/> class.
        /// </summary>
        public ExtendedEdit()
        {
            // Aliased edge mode stops edges from being anti-aliased, and the fixed 24 height and
            // centred content are set as local values, which outrank any style setter.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
            Height = 24;
            VerticalContentAlignment = VerticalAlignment.Center;
        }

        #endregion

        #region Static Constructor

        static ExtendedEdit()
        {
            // Both properties start as null and send changes to instance handlers through the
            // static callbacks below.
            ContentStringConverterProperty = DependencyProperty.Register("ContentStringConverter", typeof(IValueConverter), typeof(ExtendedEdit), new UIPropertyMetadata(null, ContentStringConverterPropertyChanged));

            InternalValueProperty = DependencyProperty.Register("InternalValue", typeof(string), typeof(ExtendedEdit), new UIPropertyMetadata(null, InternalValuePropertyChanged));
            // Makes the control look up a default style keyed by its own type instead of the
            // ButtonBase style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtendedEdit), new FrameworkPropertyMetadata(typeof(ExtendedEdit)));
        }

        #endregion

        #region Private Fields

        // No updates to Content/InternalValue when performing an internal update
        private bool _InternalUpdate;

        #endregion

        #region Internal Dependency Properties

        /// <summary>
        /// Gets or sets the internal value of what gets converted to and from the Text property.
        /// </summary>
        internal string InternalValue {
            get { return (string)GetValue(InternalValueProperty); }
            set { SetValue(InternalValueProperty, value); }
        }

        internal static readonly DependencyProperty InternalValueProperty;

        #endregion

        #region Public Dependency Properties

        /// <summary>
        /// Gets or sets the converter for the string property.
        /// </summary>
        public IValueConverter ContentStringConverter
        {
            get { return (IValueConverter)GetValue(ContentStringConverterProperty); }
            set { SetValue(ContentStringConverterProperty, value); }
        }

        public static readonly DependencyProperty ContentStringConverterProperty;

        #endregion

        #region Support Routines

        /// <summary>
        /// The cast cannot fail, because this callback is registered only for ExtendedEdit.
        /// </summary>
        private static void InternalValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ExtendedEdit _this = (ExtendedEdit)d;
            _this.OnInternalValueChanged((string)e.OldValue, (string)e.NewValue);
        }

        private static void ContentStringConverterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ExtendedEdit _this = (ExtendedEdit)d;
            _this.OnContentStringConverterChanged((IValueConverter)e.OldValue, (IValueConverter)e.NewValue);
        }

        /// <summary>
        /// Handles changes to the ContentStringConverter.
        /// </summary>
        private void OnContentStringConverterChanged(IValueConverter oldValue, IValueConverter newValue)
        {
            // Change displayed string
            object value = Content;
            // With a converter, Content is converted to text for the current UI culture, and a
            // result that is not a string becomes null through the as cast.
            if (newValue != null)
            {
                object result = newValue.Convert(value, typeof(string), null, CultureInfo.CurrentUICulture);
                // The flag keeps the InternalValue change callback from writing ConvertBack of this
                // text back to Content.
                _InternalUpdate = true;
                try
                {
                    InternalValue = result as string;
                }
                finally
                {
                    _InternalUpdate = false;
                }
            }
            else
            {
                // With no converter, this write is not guarded, so OnInternalValueChanged runs and
                // writes the text back. For example, Content 5 gives "5", and Content stays 5
                // because it is not a string and the text is not empty.
                if (value == null)
                    InternalValue = String.Empty;
                else
                    InternalValue = value.ToString();
            }
        }

        /// <summary>
        /// Handles a change of "InternalValue".
        /// </summary>
        private void OnInternalValueChanged(string oldValue, string newValue)
        {
            // Update Content
            if (_InternalUpdate == false)
            {
                // Raising the flag keeps the Content write below from re-entering OnContentChanged
                // and recomputing InternalValue.
                _InternalUpdate = true;
                try
                {
                    IValueConverter converter = ContentStringConverter;
                    if (converter != null)
                    {
                        // ConvertBack is asked for type object, and whatever it returns becomes
                        // Content unchanged, including null.
                        object content = converter.ConvertBack(newValue, typeof(object), null, CultureInfo.CurrentUICulture);
                        Content = content;
                    }
                    else
                    {
                        // String Content is replaced by the new text. Other Content is kept unless
                        // the text is null or empty, in which case it is cleared.
                        if (Content is string)
                            Content = newValue;
                        else if (String.IsNullOrEmpty(newValue))
                            Content = null;
                    }
                }
                finally
                {
                    _InternalUpdate = false;
                }
            }
        }

        #endregion

        #region UI Event Overrides

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnClick()
        {
            Console.WriteLine("OnClick");
        }

        /// <summary>
        /// Handles a change to "Content" by translating it to "InternalValue".
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            // The base handler runs first, so its Content processing finishes before InternalValue
            // is touched.
            base.OnContentChanged(oldContent, newContent);

            // Update InternalValue
            if (_InternalUpdate == false)
            {
                // While the flag is up, the InternalValue change callback does not run ConvertBack
                // into Content, which would replace the new Content with a round-tripped copy.
                _InternalUpdate = true;
                try
                {
                    IValueConverter converter = ContentStringConverter;
                    if (converter != null)
                    {
                        // The converter's result is kept only if it is a string; any other result,
                        // or null, leaves InternalValue null.
                        object result = converter.Convert(newContent, typeof(string), null, CultureInfo.CurrentUICulture);
                        InternalValue = result as string;
                    }
                    else
                    {
                        // Null Content shows as an empty string, and other Content shows its
                        // ToString text, so 42 becomes "42".
                        if (newContent == null)
                            InternalValue = String.Empty;
                        else
                            InternalValue = newContent.ToString();
                    }
                }
                finally
                {
                    _InternalUpdate = false;
                }
            }
        }

        #endregion
    }
}
