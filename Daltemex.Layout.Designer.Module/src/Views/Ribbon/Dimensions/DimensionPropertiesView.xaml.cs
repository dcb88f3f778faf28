using System.Windows;
using System.Windows.Controls;

using DevComponents.WpfRibbon;

namespace Daltemex.Presentation.Design.Views.Ribbon.Dimensions
{
    /// <summary>
    /// Interaction logic for DimensionPropertiesView.xaml
    /// </summary>
    public partial class DimensionPropertiesView : UserControl, IDimensionPropertiesView
    {
        public DimensionPropertiesView()
        {
            InitializeComponent();
        }


        public IDimensionPropertiesViewModel Model
        {
            get { return this.DataContext as IDimensionPropertiesViewModel; }
            set { this.DataContext = value; }
        }

        // Hack to prevent the buttons from remaining expanded after a click
        private void OnClick(object sender, RoutedEventArgs e)
        {
            // Closes the popup once a button inside it is clicked and marks the click handled so
            // it is not processed further up.
            ButtonDropDown buttonDropDown = sender as ButtonDropDown;
            buttonDropDown.IsPopupOpen = false;
            e.Handled = true;
        }

        private void ButtonDropDown_PopupOpened(object sender, RoutedEventArgs e)
        {
            ButtonDropDown buttonDropDown = sender as ButtonDropDown;
            // The popup needs keyboard focus so losing it later fires IsKeyboardFocusWithinChanged
            // and closes it.
            buttonDropDown.Focus();
        }

        // hack to get a drop down to close when it lose focus
        private void ButtonDropDown_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ButtonDropDown buttonDropDown = sender as ButtonDropDown;
            // Closes only when focus leaves the drop-down and its contents, not when it arrives.
            if (!(bool)e.NewValue)
            {
                buttonDropDown.IsPopupOpen = false;
            }
        }

    }
}
