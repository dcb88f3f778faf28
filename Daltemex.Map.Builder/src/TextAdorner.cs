using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Data;
using System.Globalization;

namespace Daltemex.MapBuilder
{
    /// <summary>This class draws text onto an element.</summary>
    public class TextAdorner : Adorner
    {
        /// <summary>Identifies the <see cref="Text" /> dependency property.</summary>
        public static readonly DependencyProperty TextProperty = null;

        /// <summary>A Bindng instance that is set to the differentMouseOver propertys that 
        /// we are interested in so that the Adorner can update when one of the differentMouseOver 
        /// properties changes.</summary>
        Binding _Binding;

        /// <summary>A static instance of the Typeface class that is used to draw the text.</summary>
        static Typeface _Typeface;

        /// <summary>A FormattedText instance that is stored and used to draw the text.</summary>
        FormattedText _FormattedText;

        /// <summary>Gets or sets a Text value that will get/set the value on the 
        /// <see cref="TextProperty"/> dependency property.</summary>
        /// <value>A string value that is the plain text that is to be drawn by this instance.</value>
        public string Text
        {
            // A null or unset Text reads back as null; UpdateFormattedText turns that into an
            // empty string before formatting.
            get { return GetValue(TextProperty) as string; }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>This constructor stores the adorned element, sets a value indicating that it is 
        /// not hit test visible and initiailzes the static <see cref="_Typeface" /> field.</summary>
        /// <param name="adornedElement">A <see cref="System.Windows.UIElement"/> to which the DrawingAdorner is attached.</param>
        public TextAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // The DrawingAdorner is not indented to have any interaction with the underlying elements that 
            // it is adorning.  So, to prevent it from participating int he hit testing() logic we just 
            // set this property to false.
            IsHitTestVisible = false;
        }

        /// <summary>This static constructor initializes the static <see cref="TextProperty" /> field and the static
        /// <see cref="_Typeface" /> field.</summary>
        static TextAdorner()
        {
            // One typeface taken from the system caption font is shared by every adorner instance,
            // so all labels match the window caption style.
            _Typeface = new Typeface(SystemFonts.CaptionFontFamily,
                        SystemFonts.CaptionFontStyle, SystemFonts.CaptionFontWeight, FontStretches.Normal);

            Type AdornerType = typeof(TextAdorner);
            FrameworkPropertyMetadataOptions Options = FrameworkPropertyMetadataOptions.AffectsRender;

            PropertyChangedCallback CallBack = new PropertyChangedCallback(OnTextPropertyChanged);
            FrameworkPropertyMetadata PropertyMetadata = new FrameworkPropertyMetadata(null, Options, CallBack);
            // AffectsRender makes WPF re-render the adorner when Text changes, and the callback
            // rebuilds the cached FormattedText first so the new render draws the new text.
            TextProperty = DependencyProperty.Register("Text", typeof(String), AdornerType, PropertyMetadata);
        }

        /// <summary>This method set the Text property to the new value passed.  It should become unnecessary as the 
        /// binding set up elsewhere in this class should handle this processing.</summary>
        /// <param name="newText">A value that is the new plain text that should be drawn by this instance.</param>
        void SetText(string newText)
        {
            // This calls the OnRender so the text changes can be reflected in the output.
            InvalidateVisual();
        }

        /// <summary>This method allows the external caller of the TextAdorner to set a data-binding to a dependency 
        /// property that may be a property that is exposed by the underlying adorned element.  For example, we can 
        /// bind to IsFocused or the MouseOverElement property of the UserInputManager class.</summary>
        internal void SetBinding(DependencyObject source, DependencyProperty property)
        {
            // If we dont have a binding then make one
            if (_Binding == null) { _Binding = new Binding(); }

            // We want to set the binding on the source passed in.  Use property path to 
            // say the property on the source object.
            _Binding.Source = source;
            // The path is built from the DependencyProperty object, not its name, so it resolves
            // to that exact property on the source.
            _Binding.Path = new PropertyPath(property);

            // The binding is now ready to be set on the Text property.
            SetBinding(TextProperty, _Binding);
        }

        /// <summary>This method allows the external caller of the TextAdorner to clear data-binding to a dependency 
        /// property that may be a property that is exposed by the underlying adorned element. </summary>
        internal void ClearBinding()
        {
            // If we have a binding then clear it
            if (_Binding != null)
            {
                // This clears every binding on this adorner, not only the one made by SetBinding,
                // and it leaves the last Text value in place.
                BindingOperations.ClearAllBindings(this);
                _Binding = null;
            }
        }

        /// <summary>This static method is the <see cref="PropertyChangedCallback"/> for the 
        /// <see cref="TextProperty" /> dependency property.</summary>
        /// <param name="d">The <see cref="DependencyObject"/> to which this property is attached.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> the contains the event data.</param>
        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The DependencyObject parameter is the TextAdorner on which the property is changed.  In the 
            // DrawingVisual example the use the Visual Tree  to get the instance of the DrawingVisual.
            // Since we will have a reference to the TextAdorner in this example we can make this a lot simpler.
            TextAdorner Sender = d as TextAdorner;

            // Once we have the reference to the Sender  reference we can use it to grab the new value and use a 
            // local method to create the updated text that we want to draw.
            Sender.UpdateFormattedText();
        }

        /// <summary>
        /// Rebuilds the cached FormattedText on every Text change so OnRender only has to draw it.
        /// The caption font, the current UI culture and this adorner's FlowDirection are read each
        /// time.
        /// </summary>
        void UpdateFormattedText()
        {
            // We need to create the FormattedText instance in order to now what the 
            // renderd width and height is of the rendered text, which we will use to position it.
            string ActualText = string.Empty;

            // If the Text value is not null then set it to the actual text.
            if (Text != null) { ActualText = Text; }

            _FormattedText = new FormattedText(ActualText, CultureInfo.CurrentUICulture, FlowDirection, _Typeface,
                                SystemFonts.CaptionFontSize, Brushes.Black);

            // The label is capped at 75 by 45 device-independent units, and longer text is cut at
            // a character boundary with an ellipsis so labels stay compact on the map.
            _FormattedText.Trimming = TextTrimming.CharacterEllipsis;
            _FormattedText.MaxTextWidth = 75;
            _FormattedText.MaxTextHeight = 45;
        }

        /// <summary>This method is called during the rendering phase of the Adorner and it renders the 
        /// text that is stored in the Text property in a FormattedText instance.</summary>
        /// <param name="drawingContext">A DrawingContext which is used to draw the text.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Rendering is skipped quietly when there is nothing to adorn or nothing to draw into.
            if (AdornedElement == null || drawingContext == null) { return; }

            // The the adorned element by the Adorner that could be accessible via the AdornedElement property.
            Size AdornedSize = AdornedElement.DesiredSize;

            // We want to center the text horizontally and position it a little below the bottom of the adorned element.
            Point Location = new Point(-AdornedSize.Width / 2, AdornedSize.Height + 1);

            // Draw the text the the Text property.
            if (_FormattedText != null)
            {
                // The origin is the adorned element's top-left corner. For a 40 by 30 element the
                // text starts at (-20, 31): half the element's width to the left and one unit
                // below its bottom edge. _FormattedText stays null until Text first changes, so
                // nothing is drawn before that.
                drawingContext.DrawText(_FormattedText, Location);
            }
        }  
    }
}
