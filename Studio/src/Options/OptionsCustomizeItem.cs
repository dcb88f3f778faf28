/*
 * Wraps either a ribbon drop-down button or a plain text and flag as one entry of a customize
 * list, with Qat saying whether the entry is chosen. Assigning Button copies the button's header
 * into Text and takes an image source from the first non-null of ImageSmall, Image and
 * ImageSource. The static helpers treat a collection as keyed by Text: UpdateOrAdd rebinds the
 * entry whose Text equals a button's header or appends a new one, and SetDefaults resets every
 * entry's Qat from IsDefault.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;
using DevComponents.WpfRibbon;

namespace Daltemex.Studio.Options
{

    /// <summary>
    /// Provides an item for top customize menu.
    /// </summary>
    public class OptionsCustomizeItem
    {

        #region Fields (2) 

        private ImageSource _imageSource;

        private ButtonDropDown _button;

        #endregion Fields 

        public OptionsCustomizeItem(ButtonDropDown button)
        {
            Button = button;
        }

        public OptionsCustomizeItem(string text, bool qat)
        {
            Text = text;
            Qat = qat;
        }

        public string Text { get; set; }

        public bool Qat { get; set; }

        public ImageSource ImageSource => _imageSource;

        public ButtonDropDown Button
        {
            get => _button;
            set
            {
                _button = value;
                // A null button leaves Text and the image source as they were.
                if (_button == null) return;
                Text = _button.Header.ToString();
                // Only the first non-null image property is tried, so an ImageSmall that is not an
                // Image control yields no source and the previous image source stays.
                if (_button.ImageSmall != null)
                {
                    if (_button.ImageSmall is Image image)
                    {
                        _imageSource = image.Source;
                    }
                }
                else if (_button.Image != null)
                {
                    if (_button.Image is Image img)
                    {
                        _imageSource = img.Source;
                    }
                }
                else if (_button.ImageSource != null)
                {
                    _imageSource = _button.ImageSource as ImageSource;
                }
            }
        }

        public OptionsCustomizeItem Self => this;

        /// <summary>
        /// True only when a button is set and its Tag is exactly the string "Qat"; items built from
        /// text alone are never default.
        /// </summary>
        public bool IsDefault => _button?.Tag as string == "Qat";

        public static OptionsCustomizeItem Find(
            Collection<OptionsCustomizeItem> items,
            string text)
        {
            if (items == null) return null;
            foreach (OptionsCustomizeItem item in items)
            {
                // Exact, case-sensitive comparison; with duplicate texts the first entry wins.
                if (item.Text == text)
                    return item;
            }
            return null;
        }

        public static void UpdateOrAdd(Collection<OptionsCustomizeItem> items,
            ButtonDropDown button)
        {
            if (items == null || button == null) return;
            // The header text is the key, so a later button with the same header replaces the
            // bound button instead of adding a second entry.
            OptionsCustomizeItem item = Find(items, button.Header.ToString());
            if (item != null)
            {
                item.Button = button;
            }
            else
            {
                items.Add(new OptionsCustomizeItem(button));
            }
        }

        public static void SetDefaults(Collection<OptionsCustomizeItem> items)
        {
            if (items == null) return;
            foreach (OptionsCustomizeItem item in items)
            {
                item.Qat = item.IsDefault;
            }
        }
    }
}
