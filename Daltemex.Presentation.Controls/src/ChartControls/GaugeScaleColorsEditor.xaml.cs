/*
 * Modal dialog window that holds a ColorStops value as a dependency property and closes with a
 * true dialog result when OK is clicked. When it loads, WindowHelper removes the minimize and
 * maximize buttons and applies a modal style with no icon.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Daltemex.Common;

#endregion

namespace Daltemex.Presentation.Controls.ChartControls
{
    /// <summary>
    /// Interaction logic for GaugeScaleColorsEditor.xaml
    /// </summary>
    public partial class GaugeScaleColorsEditor : Window, IComponentConnector
    {
        #region Dependency Properties

        /// <summary>
        /// Registered with a null default and typed as object, so it accepts any value; every
        /// change runs ColorStopsPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ColorStopsProperty = DependencyProperty.Register("ColorStops", typeof(object), typeof(GaugeScaleColorsEditor), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(GaugeScaleColorsEditor.ColorStopsPropertyChanged)));

        #endregion

        #region Defined Properties

        public object ColorStops
        {
            get
            {
                return GetValue(ColorStopsProperty);
            }
            set
            {
                SetValue(ColorStopsProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether a target property value was modified.
        /// </summary>
        public bool Modified
        {
            get;
            set;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GaugeScaleColorsEditor"/> class.
        /// </summary>
        public GaugeScaleColorsEditor()
        {
            InitializeComponent();
            // Window styling is applied in the Loaded handler, which runs after
            // InitializeComponent has built the XAML content.
            this.Loaded += new RoutedEventHandler(GaugeScaleColorsEditor_Loaded);
        }

        #endregion

        #region Private Methods

        private static void ColorStopsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GaugeScaleColorsEditor editor = d as GaugeScaleColorsEditor;
        }

        private void GaugeScaleColorsEditor_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }

        #endregion

        #region Event Handlers

        private void OKButtonClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true closes the window and makes ShowDialog return true; WPF
            // allows this only when the window was opened with ShowDialog.
            DialogResult = true;
        }

        #endregion
    }
}
