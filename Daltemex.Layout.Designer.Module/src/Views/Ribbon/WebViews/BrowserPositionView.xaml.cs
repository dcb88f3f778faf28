/*
 * Code-behind for the browser position ribbon view. Its Model is stored as the DataContext, and
 * its handlers close ButtonDropDown popups after a click or when keyboard focus leaves them.
 */
using DevComponents.WpfRibbon;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Presentation.Design.Views.Ribbon.WebViews
{
    /// <summary>
    /// Interaction logic for BrowserPositionView.xaml
    /// </summary>
    public partial class BrowserPositionView : UserControl, IBrowserPositionView
    {
        #region Fields

        #endregion // Fields

        #region Properties

        public IBrowserPositionViewModel Model
        {
            get { return this.DataContext as IBrowserPositionViewModel; }
            set { this.DataContext = value; }
        }

        #endregion // Properties

        #region Constructor
        public BrowserPositionView()
        {
            InitializeComponent();
        }
        #endregion // Constructor

        #region Event Handlers

        private void OnClick(object sender, RoutedEventArgs e)
        {
            ButtonDropDown button = sender as ButtonDropDown;

            button.IsPopupOpen = false;
            // Marking the click handled stops it from routing further up the element tree once the
            // popup is closed.
            e.Handled = true;
        }

        private void ButtonDropDown_PopupOpened(object sender, RoutedEventArgs e)
        {
            ButtonDropDown split = sender as ButtonDropDown;
            // Moving focus into the drop-down when it opens lets the focus handler below close the
            // popup once focus moves elsewhere.
            split.Focus();
        }

        private void ButtonDropDown_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ButtonDropDown split = sender as ButtonDropDown;
            // Only a change to false closes the popup, that is, when keyboard focus has left the
            // drop-down and everything inside it.
            if (((bool)e.NewValue) == false)
            {
                split.IsPopupOpen = false;
            }
        }

        #endregion //Event Handlers
    }
}
