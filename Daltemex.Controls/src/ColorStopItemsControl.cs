using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Controls
{
    /// <summary>
    /// Shows the colour stops of a gradient as movable thumbs (ColorStopThumbView); SelectedItem is the stop whose
    /// thumb was clicked last.
    /// </summary>
    public class ColorStopItemsControl : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(ColorStopItemModel), typeof(ColorStopItemsControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public ColorStopItemModel SelectedItem
        {
            get { return (ColorStopItemModel)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ColorStopThumbView();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ColorStopThumbView;
        }
    }
}
