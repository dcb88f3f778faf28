/*
 * Shows one recent item, taken from DataContext, as a clickable border with a pin check box.
 * Clicking the main border raises the static Select event with the item, and clicking the pin
 * border toggles the pin check box. Both mouse handlers pass through ItemMouseDown, which branches
 * on a string tag passed in place of the sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Daltemex.Studio.RecentItems
{
    public partial class RecentItemsButton : UserControl
    {
        #region Events

        /// <summary>
        /// These events are static, so each subscriber hears clicks from every RecentItemsButton
        /// instance.
        /// </summary>
        public static event EventHandler<RecentItemEventArgs> Select;
        public static event EventHandler<RecentItemEventArgs> CanExecute;

        #endregion

        #region Constructors

        public RecentItemsButton()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        private void ItemMouseDown(object sender, RoutedEventArgs e)
        {
            // The sender here is a tag string, not the clicked element; the element is e.Source.
            switch ((String)sender)
            {
                case "Button" :
                    if (Select != null)
                    {
                        // If DataContext is not a RecentItem, Select still fires with a null item.
                        RecentItem recentItem = DataContext as RecentItem;
                        Select(e.Source, new RecentItemEventArgs(this, recentItem));
                    }
                    break;

                case "Pin":
                    // The check box is reached as the templated parent of the clicked element;
                    // negating a null IsChecked leaves it null.
                    CheckBox checkBox = (e.Source as FrameworkElement).TemplatedParent as CheckBox;
                    if (checkBox != null)
                    {
                        // This little trick is to allow toggling of the ChecKBox even though it isn't clickable.
                        checkBox.IsChecked = !checkBox.IsChecked;
                    }
                    // Marking the event handled stops it reaching handlers further up the tree
                    // that ignore handled events.
                    e.Handled = true;
                    break;
            }
        }

        private void PinCheckBoxBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ItemMouseDown("Pin", e);
        }

        private void MainBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ItemMouseDown("Button", e);
        }

        #endregion
    }

    #region EventArgs

    public class RecentItemEventArgs : EventArgs
    {
        private object _Sender;
        private RecentItem _RecentItem;

        public RecentItemEventArgs(object sender, RecentItem recentItem)
        {
            _Sender = sender;
            _RecentItem = recentItem;
        }

        public object Sender
        {
            get { return _Sender; }
        }

        public RecentItem RecentItem
        {
            get { return _RecentItem; }
        }
    }

    #endregion
}
