/*
 * Code-behind for the sidebar's details panel. It records the panel's initial background and
 * border brushes, lets callers show or collapse the panel through a bool, and can switch the panel
 * to the fixed modern colours.
 */
using Daltemex.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Daltemex.Studio.Sidebar
{
    public partial class DetailsControl : UserControl
    {
        private Brush _orginalBackgroundBrush;
        private Brush _originalBorderBrush;

        /// <summary>
        /// False maps to Collapsed rather than Hidden, so the panel gives up its layout space.
        /// </summary>
        public bool Showing
        {
            get { return Visibility == Visibility.Visible; }
            set { if (value) { Visibility = Visibility.Visible; } else { Visibility = Visibility.Collapsed; } }
        }

        public DetailsControl()
        {
            InitializeComponent();

            // These are read after InitializeComponent, because the XAML has not created the named
            // elements before that call.
            _orginalBackgroundBrush = _DetailsBackground.Background;
            _originalBorderBrush = _Details.BorderBrush;
        }

        internal void UpdateStudioStyle(bool useModernView)
        {
             // Applies the same two colours whatever useModernView holds.
             _DetailsBackground.Background = ModernProfile.ColorOffice2016Medium;
            _Details.BorderBrush = Daltemex.Controls.ModernProfile.ColorOffice2016Dark;
        }
    }
}
