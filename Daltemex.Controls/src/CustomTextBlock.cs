/*
 * Extends TextBlock to detect when its text does not fit and is trimmed, and to raise a mark when
 * that trimmed text ends with a chosen suffix. Each time the control loads, its render size
 * changes or RawText is set, EnsurePropertyValuesAreConsistent measures the text, stores the
 * result in the read-only attached IsTextTrimmed and then recomputes ShouldDisplayMark from it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Controls
{
    public class CustomTextBlock : TextBlock
    {
        #region Dependency Property and fields

        /// <summary>
        /// Read-only attached flag recording whether the measured text overflows; within this class
        /// it is written only through this key by SetIsTextTrimmed.
        /// </summary>
        public static readonly DependencyPropertyKey IsTextTrimmedKey =
            DependencyProperty.RegisterAttachedReadOnly("IsTextTrimmed",
                typeof(bool), typeof(CustomTextBlock),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsTextTrimmedProperty =
            IsTextTrimmedKey.DependencyProperty;

        /// <summary>
        /// Recomputed from the trimming result and EndingWithMatchString on every consistency pass,
        /// so a value set from outside lasts only until the next pass.
        /// </summary>
        public static readonly DependencyProperty ShouldDisplayMarkProperty =
           DependencyProperty.Register("ShouldDisplayMark",
               typeof(bool), typeof(CustomTextBlock),
               new UIPropertyMetadata(false));

        /// <summary>
        /// Setting RawText copies it into Text and re-measures at once; assigning Text directly
        /// does not run this callback.
        /// </summary>
        public static readonly DependencyProperty RawTextProperty =
           DependencyProperty.Register("RawText",
               typeof(string), typeof(CustomTextBlock),
               new UIPropertyMetadata(null, RawTextPropertyHasChanged));

        #endregion Dependency Property and fields

        #region Constructors

        public CustomTextBlock()
        {
            Loaded += CustomTextBlock_Loaded;
        }
        #endregion Constructors

        #region Properties

        public string RawText
        {
            get
            {
                return (string)GetValue(RawTextProperty);
            }
            set
            {
                SetValue(RawTextProperty, value);
            }
        }

        public bool ShouldDisplayMark
        {
            get { return (bool)GetValue(ShouldDisplayMarkProperty); }
            set { SetValue(ShouldDisplayMarkProperty, value); }
        }

        /// <summary>
        /// Plain CLR property: changing it triggers no recompute, so a new suffix takes effect at
        /// the next load, resize or RawText change.
        /// </summary>
        public string EndingWithMatchString { get; set; }

        #endregion Properties

        #region Methods

        [AttachedPropertyBrowsableForType(typeof(TextBlock))]
        public static bool GetIsTextTrimmed(TextBlock target)
        {
            // A null target reads as not trimmed.
            if (target == null)
                return false;

            return (bool)target.GetValue(IsTextTrimmedProperty);
        }

        private static void SetIsTextTrimmed(TextBlock target, bool value)
        {
            target.SetValue(IsTextTrimmedKey, value);
        }


        private static void RawTextPropertyHasChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var textBlock = d as CustomTextBlock;
            textBlock.Text = args.NewValue as string;
            CustomTextBlock.EnsurePropertyValuesAreConsistent(textBlock);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            EnsurePropertyValuesAreConsistent(this);
        }

        private static void UpdateShouldDisplayMark(bool isTrimming, CustomTextBlock textBlock)
        {
            // With Text report.docx, EndingWithMatchString .DOCX and isTrimming true, the
            // case-insensitive match sets the mark; whenever the text fits, the mark is cleared
            // whatever the suffix.
            var text = textBlock.Text;

            // A null EndingWithMatchString never matches, so no mark is shown while it is unset.
            if (isTrimming
                && text != null
                && textBlock.EndingWithMatchString != null
                && text.EndsWith(textBlock.EndingWithMatchString, StringComparison.OrdinalIgnoreCase))
            {
                textBlock.ShouldDisplayMark = true;
            }
            else
            {
                textBlock.ShouldDisplayMark = false;
            }
        }

        private static void EnsurePropertyValuesAreConsistent(CustomTextBlock textBlock)
        {
            // Trimming is computed and stored first because the mark depends on it.
            var isTrimming = CustomTextBlock.CalculateIsTextTrimmed(textBlock);
            CustomTextBlock.SetIsTextTrimmed(textBlock, isTrimming);
            CustomTextBlock.UpdateShouldDisplayMark(isTrimming, textBlock);
        }

        private static bool CalculateIsTextTrimmed(TextBlock textBlock)
        {
            // Until arrange is valid the stored flag is returned unchanged, which is false for a
            // null block or before any measurement has been stored.
            if (textBlock == null || !textBlock.IsArrangeValid)
                return GetIsTextTrimmed(textBlock);

            // Stretch is always Normal here; the block's own FontStretch is not used.
            var typeface = new System.Windows.Media.Typeface(
                textBlock.FontFamily,
                textBlock.FontStyle,
                textBlock.FontWeight,
                FontStretches.Normal);

            string text = textBlock.Text;
            System.Globalization.CultureInfo cultureInfo = textBlock.Dispatcher.Thread.CurrentCulture;
            FlowDirection flowDirection = textBlock.FlowDirection;
            double fontSize = textBlock.FontSize;
            System.Windows.Media.Brush brush = textBlock.Foreground;

            // FormattedText is used to measure the whole width of the text held up by TextBlock container
            var formattedText = new System.Windows.Media.FormattedText(
                text,
                cultureInfo,
                flowDirection,
                typeface,
                fontSize,
                brush);

            bool isTrimming;
            // Single-line text is trimmed when its full width exceeds the block, e.g. text 240
            // wide in a block 200 wide; wrapped text is laid out at ActualWidth and counts as
            // trimmed when its lines are taller than ActualHeight.
            if (textBlock.TextWrapping == TextWrapping.NoWrap)
            {
                isTrimming = DoubleUtil.GreaterThan(formattedText.Width, textBlock.ActualWidth);
            }
            else
            {
                formattedText.MaxTextWidth = textBlock.ActualWidth;
                isTrimming = DoubleUtil.GreaterThan(formattedText.Height, textBlock.ActualHeight);
            }

            return isTrimming;
        }

        private void CustomTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            CustomTextBlock.EnsurePropertyValuesAreConsistent(this);
        }

        #endregion Methods
    }
}
