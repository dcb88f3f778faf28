using Daltemex.Module.Services;
using System.Windows;
using System.Windows.Media;

namespace Daltemex.Studio.ChildItems
{
    /// <summary>
    /// Add formatting to basic item
    /// </summary>
    public class ChildItem : BasicItem
    {
        FontStyle fontStyle;
        FontWeight fontWeight;
        Brush foreground;

        /// <summary>
        /// Item Font style
        /// </summary>
        public FontStyle FontStyle
        {
            get { return fontStyle; }
            set
            {
                fontStyle = value;
                DoPropertyChange("FontStyle");                
            }
        }

        /// <summary>
        /// Item Font weight
        /// </summary>
        public FontWeight FontWeight
        {
            get { return fontWeight; }
            set
            {
                fontWeight = value;
                DoPropertyChange("FontWeight");
            }
        }

        /// <summary>
        /// Item font color
        /// </summary>
        public Brush Foreground
        {
            get { return foreground; }
            set
            {
                foreground = value;
                DoPropertyChange("Foreground");
            }
        }

        public override string Key
        {
            get
            {
                // Adds module, text and path to the base key so children with the same base key
                // stay distinct.
                return base.Key + ",Module:" + base.ModuleName + ",Child:" + base.Text + ",Path:" + base.Path;
            }
        }

        public ChildItem()
        {
            // Setters run here so the defaults also raise property change notifications.
            Reset();
        }

        public ChildItem(BasicItem item)
            : this(item, item.Icon)
        {
        }

        public ChildItem(BasicItem item, System.Windows.Media.Imaging.BitmapImage icon)
        {
            ModuleName = item.ModuleName;
            Text = item.Text;
            Path = item.Path;
            Icon = icon;
            Tag = item.Tag;
            // Reset runs after copying so the new item always starts with the default style.
            Reset();
        }

        /// <summary>Takes the renamed document's text and path.</summary>
        public void Rename(BasicItem item)
        {
            Text = item.Text;
            Path = item.Path;
        }

        #region implement INotice

        /// <summary>
        /// implement the INotice Interface
        /// </summary>
        /// <param name="s"></param>
        public void Notice(string s)
        {
            if (s == "Reset")
            {
                Reset();
            }
            else if (s == "Bold")
            {
                // Bold, Italic and Red go through the setters, so a property change is raised
                // for them.
                FontWeight = FontWeights.Bold;
            }
            else if (s == "Italic")
            {
                FontStyle = FontStyles.Italic;
            }
            else if (s == "Red")
            {
                Foreground = Brushes.Red;
            }
        }

        /// <summary>
        /// Reset style to defaults
        /// </summary>
        public void Reset()
        {
            Foreground = Brushes.Black;
            FontStyle = FontStyles.Normal;
            FontWeight = FontWeights.Normal;
        }
        #endregion        
    }
}
