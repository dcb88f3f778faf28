/*
 * Window that shows a promotion's progress and outcome. Assigning ProgressData through the CLR
 * setter moves the dialog's PropertyChanged subscription from the old data object to the new one.
 * When the error property changes, the progress bar jumps to its maximum, and the error area is
 * shown or collapsed depending on whether errors are present.
 */
using Daltemex.Common;
using System.ComponentModel;
using System.Windows;

namespace Daltemex.DataManager
{
    /// <summary>
    /// Interaction logic for PromotionResultDialog.xaml
    /// </summary>
    public partial class PromotionResultDialog : Window
    {

        /// <summary>
        /// These are static fields and not constants, so a change to them affects every dialog.
        /// </summary>
        public static double MinProgressBarValue = 0;
        public static double MaxProgressBarValue = 100;
        public static double InitialProgressValue = 99.9;

        public static readonly DependencyProperty ProgressDataProperty =
            DependencyProperty.Register("ProgressData", typeof(PromotionProgressData), typeof(PromotionResultDialog), new UIPropertyMetadata(null, ProgressDataPropertyChanged));

        static void ProgressDataPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var v = e.NewValue;
        }


        public PromotionProgressData ProgressData
        {
            get
            {
                return GetValue(ProgressDataProperty) as PromotionProgressData;
            }
            set
            {
                // The old data object is unsubscribed before the value is replaced so it stops
                // driving this dialog. A binding or a direct SetValue bypasses this setter, and
                // then no handler is attached.
                if (ProgressData != null)
                {
                    ProgressData.PropertyChanged -= new PropertyChangedEventHandler(pd_PropertyChanged);
                }
                SetValue(ProgressDataProperty, value);
                if (ProgressData != null)
                {
                    ProgressData.PropertyChanged += new PropertyChangedEventHandler(pd_PropertyChanged);
                }
            }
        }

        PromotionProgressData pd = new PromotionProgressData();
        public PromotionResultDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only the error notification is handled. Non-null errors expand the more-info expander
        /// and show the error block. Null hides the block but leaves the expander as it was.
        /// </summary>
        void pd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PromotionExceptions")
            {
                _AnimatedProgressBar.Value = MaxProgressBarValue;
                if (ProgressData.PromotionExceptions != null)
                {
                    moreInfoExpander.IsExpanded = true;
                    this.errorblock.Visibility = Visibility.Visible;
                }
                else
                {
                    this.errorblock.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Daltemex.Common.WindowHelper.RemoveMinMax(this);
        }
    }
}
