/*
 * Reads a combo box item's display text by finding its element named ItemText. The field is
 * overwritten with that element on each call, and empty text is returned when the element or its
 * text is missing.
 */
using System.Windows.Controls;
using System.Windows;

namespace ComponentArt.Win.UI.Input
{
    internal class ComboBoxItemContent : ContentControl
    {
        internal TextBlock ItemText;

        internal string getItemText()
        {
            ItemText = (TextBlock)ComponentArt.Win.UI.Utils.Visual.FindElementByName(this, "ItemText");
            if (ItemText != null && ItemText.Text != null)
            {
                return ItemText.Text;
            }
            return "";
        }
    }
}
