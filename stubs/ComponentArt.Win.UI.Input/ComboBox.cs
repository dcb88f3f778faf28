// Stand-in for the ComponentArt combo box control and its item (ComponentArt.Win.UI.Input.ComboBox,
// ComboBoxItem), which part 003's combo box pieces (event arguments, popup layout) use but do not hold;
// compiled into 003's assembly. Only the parts of the popup that ComboBoxLayout sizes and places; the
// control has no template here, so they stay unset until one supplies them.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ComponentArt.Win.UI.Input
{
    public class ComboBox : ItemsControl
    {
        internal double _popupWidth;
        internal double _popupHeight;
        internal System.Windows.FrameworkElement _resizer;
        internal RectangleGeometry _itemsGridClipRect;
        internal Popup _itemsPopup;
        internal TranslateTransform _itemsBorderTranslate;
        internal ScrollViewer _itemsScrollViewer;
        internal System.Windows.FrameworkElement _itemsPopupHeader;
        internal System.Windows.FrameworkElement _itemsPopupFooter;
        internal System.Windows.FrameworkElement _itemsShadowBorder;
        internal ScrollBar _verticalScrollBar;

        /// <summary>Whether the popup shows its resize grip.</summary>
        public bool IsResizable { get; set; }
    }

    public class ComboBoxItem : ContentControl
    {
    }
}
