using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
    /// <summary>
    /// Represents a text editor caret layer.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class CaretLayer : FrameworkElement {

        private AnimationClock animationClock;
        private Rectangle rectangle;

        private static DoubleAnimationUsingKeyFrames blinkAnimation;

        /// <summary>
        /// Identifies the <see cref="CaretBrush"/> dependency property.
        /// </summary> 
        public static readonly DependencyProperty CaretBrushProperty = DependencyProperty.RegisterAttached(
            Localization.Element_CaretLayer_Property_CaretBrush, 
            typeof(Brush),
            typeof(CaretLayer), 
            new FrameworkPropertyMetadata(
                SystemColors.WindowTextBrush,
                FrameworkPropertyMetadataOptions.Inherits
            )
        );

        /// <summary>
        /// Identifies the <see cref="CaretIndex"/> dependency property.
        /// </summary> 
        public static readonly DependencyProperty CaretIndexProperty = DependencyProperty.Register(
            Localization.Element_CaretLayer_Property_CaretIndex, 
            typeof(int),
            typeof(CaretLayer), 
            new FrameworkPropertyMetadata(
                0, 
                FrameworkPropertyMetadataOptions.AffectsArrange,
                OnCaretIndexChanged
            ),
            QuaneniaSoftware.Windows.Data.ValidationHelper.ValidateInt32IsPositive
        );

        /// <summary>
        /// Identifies the <see cref="CaretOpacity"/> dependency property.
        /// </summary> 
        public static readonly DependencyProperty CaretOpacityProperty = DependencyProperty.Register(
            Localization.Element_CaretLayer_Property_CaretOpacity, 
            typeof(double),
            typeof(CaretLayer), 
            new FrameworkPropertyMetadata(
                0.5, 
                FrameworkPropertyMetadataOptions.AffectsRender
            ),
            Element_CaretLayer_Property_CaretOpacity_Validate 
        );

        /// <summary>
        /// Identifies the <see cref="TextView"/> dependency property.
        /// </summary> 
        public static readonly DependencyProperty TextViewProperty = TextViewLayer.TextViewProperty.AddOwner(
            typeof(CaretLayer),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsArrange
            )
        );

        /// <summary>
        /// Initializes the <see cref="CaretLayer"/> type.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static CaretLayer() {
            
            // Override default values on other dependency properties
            FocusableProperty.OverrideMetadata(typeof(CaretLayer), new FrameworkPropertyMetadata(false));
            IsHitTestVisibleProperty.OverrideMetadata(typeof(CaretLayer), new FrameworkPropertyMetadata(false));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CaretLayer"/> class.
        /// </summary>
        public CaretLayer() {

            // Listen for isVisible changes
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.OnIsCaretVisibleChanged);

            // Listen for loaded and unloaded events
            this.Loaded += new RoutedEventHandler(this.OnLoaded);
            this.Unloaded += new RoutedEventHandler(this.OnUnloaded);

            // Create the rectangle we draw for the caret
            this.rectangle = new Rectangle();
            this.rectangle.SnapsToDevicePixels = true;
            this.rectangle.SetBinding(Rectangle.OpacityProperty, new Binding(Localization.Element_CaretLayer_Property_CaretOpacity) { Source = this });
            this.rectangle.SetBinding(Rectangle.FillProperty, new Binding(Localization.Element_CaretLayer_Property_CaretBrush) { Source = this });
            this.AddLogicalChild(this.rectangle);
            this.AddVisualChild(this.rectangle);
        }

        /// <summary>
        /// Creates a clock related to the blink animation.
        /// </summary>
        /// <returns>
        /// A <see cref="AnimationClock"/>.
        /// </returns>
        private static AnimationClock CreateClock() {

            // If it doesn't exist, create a blink animation
            if (blinkAnimation == null) {
                int blinkTime = 530;
                if (!BrowserInteropHelper.IsBrowserHosted)
                    blinkTime = GetCaretBlinkTime();

                blinkAnimation = new DoubleAnimationUsingKeyFrames();
                blinkAnimation.BeginTime = null;
                blinkAnimation.RepeatBehavior = RepeatBehavior.Forever;
                blinkAnimation.KeyFrames.Add(new DiscreteDoubleKeyFrame(1, KeyTime.FromPercent(0)));
                blinkAnimation.KeyFrames.Add(new DiscreteDoubleKeyFrame(0, KeyTime.FromPercent(.5)));
                blinkAnimation.Duration = new Duration(TimeSpan.FromMilliseconds((double)blinkTime * 2));
                if (blinkAnimation.CanFreeze)
                    blinkAnimation.Freeze();
            }

            // Create the clock
            return blinkAnimation.CreateClock();
        }

        /// <summary>
        /// Removes the clock.
        /// </summary>
        private void RemoveClock() {

            // Remove the clock
            this.ApplyAnimationClock(UIElement.OpacityProperty, null);
            this.animationClock = null;
        }

        /// <summary> 
        /// Gets the caret blink time from user settings.
        /// </summary> 
        /// <returns>The caret blink time.</returns>
        private static int GetCaretBlinkTime() {
            return BitFlagHelper.GetCaretBlinkTime();
        }

        /// <summary>
        /// Returns a <see cref="Rect"/> used to draw the caret.
        /// </summary>
        /// <param name="textView">The <see cref="ITextView"/> to measure.</param>
        /// <returns>A <see cref="Rect"/> used to draw the caret.</returns>
        private Rect GetRect(ITextView textView) {
            double left = Math.Round(textView.GetOffsetFromCharacterIndex(new Point(0, 0), this.CaretIndex));
            double top = 0;
            return new Rect(Math.Max(left, 0), top, 1, Math.Round(textView.Height));
        }

        /// <summary>
        /// Called when the value of the <see cref="CaretIndex"/> property changes.
        /// </summary>
        /// <param name="d">A <see cref="DependencyObject"/>.</param>
        /// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/>.</param>
        private static void OnCaretIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            CaretLayer caretLayer = d as CaretLayer;
            if (caretLayer == null)
                return;
                
            // Reset the caret
            caretLayer.ResetCaret(true);

            ITextView textView = caretLayer.TextView;
            if (textView == null)
                return;

            caretLayer.BringIntoView(caretLayer.GetRect(textView));
        }

        /// <summary>
        /// Called when the <see cref="IsVisibleChanged"/> event will fire on the element.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Event arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods", Justification = "Base class method is private")]
        private void OnIsCaretVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            this.ResetCaret(false);
        }

        /// <summary>
        /// Called when the element is loaded.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnLoaded(object sender, RoutedEventArgs e) {
            this.ResetCaret(false);
        }

        /// <summary>
        /// Called when the element is unloaded.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnUnloaded(object sender, RoutedEventArgs e) {
            this.RemoveClock();
        }

        /// <summary>
        /// Resets the caret.
        /// </summary>
        /// <param name="forceVisible">Whether to force visibility.</param>
        private void ResetCaret(bool forceVisible) {

            // Nothing to do until the element is loaded
            if (!IsLoaded)
                return;

            // Create a new animation clock if the caret should be visible
            if ((this.animationClock == null) && (this.IsVisible)) {
                this.animationClock = CreateClock();
                this.animationClock.Controller.Begin();
                    
                // Apply the animation clock to the caret
                this.ApplyAnimationClock(UIElement.OpacityProperty, this.animationClock);
            }

            if (this.animationClock == null)
                return;

            // Handle hiding the caret
            if (!this.IsVisible) {
                this.animationClock.Controller.Stop();
                return;
            }

            // Restart the animation if forced or if it isn't active
            if ((forceVisible) || (this.animationClock.CurrentState != ClockState.Active))
                this.animationClock.Controller.Begin();
        }

        /// <summary>
        /// When overridden in a derived class, participates in rendering operations that are directed by the layout system. The rendering instructions for this element are not used directly when this method is invoked, and are instead preserved for later asynchronous use by layout and drawing.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize) {
            ITextView textView = this.TextView;
            if (textView != null) {
                this.rectangle.Arrange(this.GetRect(textView));
            }
            return finalSize;
        }

        /// <summary>
        /// Gets or sets the visible base color of the caret.
        /// </summary>
        /// <value>The visible base color of the caret.</value>
        public Brush CaretBrush {
            get {
                return (Brush)this.GetValue(CaretBrushProperty);
            }
            set {
                this.SetValue(CaretBrushProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the index at which the caret should be placed.
        /// </summary>
        /// <value>
        /// The index at which the caret should be placed.
        /// </value>
        public int CaretIndex {
            get {
                return (int)this.GetValue(CaretIndexProperty);
            }
            set {
                this.SetValue(CaretIndexProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the opacity of the caret.
        /// </summary>
        /// <value>The opacity caret.</value>
        public double CaretOpacity {
            get {
                return (double)this.GetValue(CaretOpacityProperty);
            }
            set {
                this.SetValue(CaretOpacityProperty, value);
            }
        }
        /// <summary>
        /// Returns the child at the specified index.
        /// </summary>
        /// <param name="index">The index of the child to return.</param>
        /// <returns>The child at the specified index.</returns>
        protected override Visual GetVisualChild(int index) {
            if (index != 0)
                throw new ArgumentOutOfRangeException("index");
            return this.rectangle;
        }

        /// <summary>
        /// Gets an enumerator to the logical children.
        /// </summary>
        protected override IEnumerator LogicalChildren {
            get {
                yield return rectangle;
            }
        }

        /// <summary>
        /// Gets or sets the text view for which this caret layer is active.
        /// </summary>
        /// <value>The text view for which this caret layer is active.</value>
        public ITextView TextView {
            get {
                return (ITextView)this.GetValue(TextViewProperty);
            }
            set {
                this.SetValue(TextViewProperty, value);
            }
        }

        /// <summary>
        /// Gets the number of visual child elements within this element.
        /// </summary>
        /// <returns>
        /// The number of visual child elements for this element.
        /// </returns>
        protected override int VisualChildrenCount {
            get { return 1; }
        }

        /// <summary>
        /// Validates a value being set to the <see cref="CaretOpacity"/> property.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns><c>True</c> if the value is valid; otherwise <c>false</c>.</returns>
        private static bool Element_CaretLayer_Property_CaretOpacity_Validate(object value) {
            return QuaneniaSoftware.Windows.Data.ValidationHelper.ValidateDoubleIsBetweenInclusive(value, 0, 1);
        }
    }
}
