using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace Daltemex.Module.Services
{
    /// <summary>
    /// An item that a module hands to the host's services (a recent item, a child tab, a zoom or
    /// tab request): the module it belongs to, its text and path, its icons and a tag. Two items are
    /// the same item when their module and path match (ignoring case).
    /// </summary>
    public class BasicItem : INotifyPropertyChanged
    {
        protected string moduleName;
        protected string text;
        protected string path;
        protected BitmapImage icon;
        protected BitmapImage mediumIcon;
        protected object tag;
        protected bool isSet;
        protected bool enabled = true;
        protected DateTime dateTime;

        public BasicItem()
        {
        }

        public BasicItem(string moduleName, string text, string path)
            : this(moduleName, text, path, null, null)
        {
        }

        public BasicItem(string moduleName, string text, string path, BitmapImage icon, object tag)
        {
            this.moduleName = moduleName;
            this.text = text;
            this.path = path;
            this.icon = icon;
            this.tag = tag;
            this.dateTime = DateTime.Now;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string ModuleName
        {
            get { return moduleName; }
            set { moduleName = value; DoPropertyChange("ModuleName"); }
        }

        public string Text
        {
            get { return text; }
            set { text = value; DoPropertyChange("Text"); }
        }

        public string Path
        {
            get { return path; }
            set { path = value; DoPropertyChange("Path"); }
        }

        public BitmapImage Icon
        {
            get { return icon; }
            set { icon = value; DoPropertyChange("Icon"); }
        }

        public BitmapImage MediumIcon
        {
            get { return mediumIcon; }
            set { mediumIcon = value; DoPropertyChange("MediumIcon"); }
        }

        public object Tag
        {
            get { return tag; }
            set { tag = value; DoPropertyChange("Tag"); }
        }

        /// <summary>Whether the item is pinned (a recent item kept when the list is full).</summary>
        public bool IsSet
        {
            get { return isSet; }
            set { isSet = value; DoPropertyChange("IsSet"); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; DoPropertyChange("Enabled"); }
        }

        public DateTime DateTime
        {
            get { return dateTime; }
            set { dateTime = value; DoPropertyChange("DateTime"); }
        }

        /// <summary>A text naming the item; derived items add their own parts to it.</summary>
        public virtual string Key
        {
            get { return "Item:" + GetType().Name; }
        }

        public override bool Equals(object obj)
        {
            BasicItem other = obj as BasicItem;
            if (other == null)
            {
                return false;
            }
            return string.Equals(ModuleName, other.ModuleName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Path, other.Path, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(ModuleName ?? string.Empty)
                ^ StringComparer.OrdinalIgnoreCase.GetHashCode(Path ?? string.Empty);
        }

        public override string ToString()
        {
            return Text;
        }

        protected void DoPropertyChange(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
