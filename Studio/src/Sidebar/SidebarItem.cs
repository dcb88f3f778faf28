using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using Daltemex.Module.Services;
using Daltemex.Studio.ChildItems;
using Daltemex.Studio.Modules;

namespace Daltemex.Studio.Sidebar
{
    /// <summary>
    /// An entry of the sidebar: a module (its properties, or only its name and load state while it is still
    /// downloading), one of its open documents (a child item) or another item of a module. Its Value is the
    /// ModuleProperties, ChildItem or BasicItem it shows.
    /// </summary>
    public class SidebarItem : INotifyPropertyChanged
    {
        public enum ItemTypes
        {
            Module,
            Child,
            Basic
        }

        private object _value;
        private string _moduleName = string.Empty;
        private string _text;
        private string _moduleNameLocalized;
        private string _description;
        private ModuleLoadState _itemState;
        private double _downloadProgress;

        public SidebarItem()
        {
            Items = new ObservableCollection<SidebarItem>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The ModuleProperties, ChildItem or BasicItem the entry shows; none for a module not loaded yet.</summary>
        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                DoPropertyChanged("Value");
                DoPropertyChanged("Name");
                DoPropertyChanged("Icon");
            }
        }

        public ItemTypes ItemType
        {
            get
            {
                if (_value == null || _value is ModuleProperties)
                {
                    return ItemTypes.Module;
                }
                return _value is ChildItem ? ItemTypes.Child : ItemTypes.Basic;
            }
        }

        public ModuleProperties ModuleProperties
        {
            get { return _value as ModuleProperties; }
        }

        public string ModuleName
        {
            get { return _moduleName; }
            set { _moduleName = value ?? string.Empty; DoPropertyChanged("ModuleName"); }
        }

        /// <summary>The document path of a child or basic item; empty for a module.</summary>
        public string Path
        {
            get
            {
                var item = ItemType == ItemTypes.Module ? null : _value as BasicItem;
                return item == null || item.Path == null ? string.Empty : item.Path;
            }
        }

        public string Text
        {
            get
            {
                var item = _value as BasicItem;
                return _text ?? (item == null || ItemType == ItemTypes.Module ? _moduleName : item.Text);
            }
            set { _text = value; DoPropertyChanged("Text"); DoPropertyChanged("Name"); }
        }

        public string ModuleNameLocalized
        {
            get { return _moduleNameLocalized; }
            set { _moduleNameLocalized = value; DoPropertyChanged("ModuleNameLocalized"); DoPropertyChanged("Name"); }
        }

        /// <summary>The name shown: a module's localized name, else the item's text.</summary>
        public string Name
        {
            get
            {
                if (ItemType != ItemTypes.Module)
                {
                    return Text;
                }
                if (!string.IsNullOrEmpty(_moduleNameLocalized))
                {
                    return _moduleNameLocalized;
                }
                return ModuleProperties == null ? Text : ModuleProperties.GetLocalizedModuleName(ModuleProperties, Text);
            }
        }

        public string Description
        {
            get { return _description ?? (ModuleProperties == null ? null : ModuleProperties.Description); }
            set { _description = value; DoPropertyChanged("Description"); }
        }

        public BitmapImage Icon
        {
            get
            {
                var item = _value as BasicItem;
                return item == null ? null : item.Icon;
            }
        }

        public ModuleLoadState ItemState
        {
            get { return _itemState; }
            set { _itemState = value; DoPropertyChanged("ItemState"); }
        }

        /// <summary>The download progress of a module not loaded yet, from 0 to 1.</summary>
        public double DownloadProgress
        {
            get { return _downloadProgress; }
            set { _downloadProgress = value; DoPropertyChanged("DownloadProgress"); }
        }

        public SidebarItem Parent { get; set; }

        public ObservableCollection<SidebarItem> Items { get; private set; }

        /// <summary>What tells entries apart: their kind, module and path.</summary>
        public string Key()
        {
            return ItemType + ":" + ModuleName + "|" + Path;
        }

        public void DoPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
