// Stand-in for the LogicNP file list (LogicNP.FileViewControl.FileView and its items, view styles and
// events) as parts 059 and 077 call it: a Windows Forms control listing the folders and the files that
// match a pattern in a folder of the file system, over a ListView. Written from those callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LogicNP.ShellObjects;

namespace LogicNP.FileViewControl
{
    /// <summary>Listing styles, in the order of the list view's own.</summary>
    public enum ViewStyles
    {
        Large,
        Report,
        Small,
        List,
        Thumbnails
    }

    [Flags]
    public enum ItemStates
    {
        None = 0,
        Selected = 1
    }

    public class ListItem
    {
        internal readonly ListViewItem ViewItem;

        internal ListItem(string path)
        {
            Path = path;
            DisplayName = ShellItem.DisplayName(path);
            ViewItem = new ListViewItem(DisplayName) { Tag = this };
        }

        public string Path { get; private set; }

        public string DisplayName { get; private set; }

        public ItemStates State
        {
            get { return ViewItem.Selected ? ItemStates.Selected : ItemStates.None; }
            set { ViewItem.Selected = (value & ItemStates.Selected) != 0; }
        }

        public bool IsFolder()
        {
            return ShellItem.IsFolder(Path);
        }

        /// <summary>Whether the item is a virtual item rather than a file or folder (never, here).</summary>
        public bool IsCustom()
        {
            return false;
        }
    }

    public class FileViewEventArgs : EventArgs
    {
        public FileViewEventArgs(ListItem item)
        {
            Item = item;
        }

        public ListItem Item { get; private set; }
    }

    public class FileViewCancelEventArgs : FileViewEventArgs
    {
        public FileViewCancelEventArgs(ListItem item)
            : base(item)
        {
        }

        public bool Cancel { get; set; }
    }

    public delegate void ItemDblClickEventHandler(object sender, FileViewCancelEventArgs e);

    public delegate void AfterSelectionChangeEventHandler(object sender, FileViewEventArgs e);

    public delegate void CurrentFolderChangedEventHandler(object sender, EventArgs e);

    public class FileView : UserControl
    {
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly List<ListItem> _items = new List<ListItem>();
        private string _currentFolder = string.Empty;
        private string _filePattern = "*.*";
        private ViewStyles _viewStyle = ViewStyles.Large;

        public FileView()
        {
            Controls.Add(_list);
            _list.ItemSelectionChanged += (s, e) =>
            {
                if (AfterSelectionChange != null)
                    AfterSelectionChange(this, new FileViewEventArgs((ListItem)e.Item.Tag));
            };
            _list.ItemActivate += (s, e) => OnItemActivate();
        }

        public event ItemDblClickEventHandler ItemDblClick;

        public event AfterSelectionChangeEventHandler AfterSelectionChange;

        public event CurrentFolderChangedEventHandler CurrentFolderChanged;

        /// <summary>The folder listed; setting it lists that folder.</summary>
        public string CurrentFolder
        {
            get { return _currentFolder; }
            set
            {
                _currentFolder = value ?? string.Empty;
                Fill();
                if (CurrentFolderChanged != null)
                    CurrentFolderChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>The files listed: one pattern or several split by ';' (folders are always listed).</summary>
        public string FilePattern
        {
            get { return _filePattern; }
            set
            {
                _filePattern = string.IsNullOrEmpty(value) ? "*.*" : value;
                Fill();
            }
        }

        public ViewStyles ViewStyle
        {
            get { return _viewStyle; }
            set
            {
                _viewStyle = value;
                // In this stub the Thumbnails style shows large icons, so no image previews are
                // drawn, unlike the control, whose thumbnail style shows previews.
                _list.View = value == ViewStyles.Report ? View.Details : value == ViewStyles.Small ? View.SmallIcon
                    : value == ViewStyles.List ? View.List : View.LargeIcon;
            }
        }

        public bool AllowMultipleSelection
        {
            get { return _list.MultiSelect; }
            set { _list.MultiSelect = value; }
        }

        public IList<ListItem> Items
        {
            get { return _items.AsReadOnly(); }
        }

        public IEnumerable<ListItem> SelectedItems
        {
            get { return _list.SelectedItems.Cast<ListViewItem>().Select(i => (ListItem)i.Tag).ToList(); }
        }

        public int SelectedCount
        {
            get { return _list.SelectedItems.Count; }
        }

        private void OnItemActivate()
        {
            ListItem item = SelectedItems.FirstOrDefault();
            if (item == null)
                return;
            FileViewCancelEventArgs e = new FileViewCancelEventArgs(item);
            if (ItemDblClick != null)
                ItemDblClick(this, e);
            if (!e.Cancel && item.IsFolder())
                CurrentFolder = item.Path;
        }

        private void Fill()
        {
            _items.Clear();
            _list.Items.Clear();
            if (!Directory.Exists(_currentFolder))
                return;
            try
            {
                foreach (string folder in Directory.GetDirectories(_currentFolder).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                    _items.Add(new ListItem(folder));
                IEnumerable<string> files = _filePattern.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .SelectMany(p => Directory.GetFiles(_currentFolder, p.Trim())).Distinct();
                foreach (string file in files.OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                    _items.Add(new ListItem(file));
            }
            catch (UnauthorizedAccessException)
            {
            }
            _list.Items.AddRange(_items.Select(i => i.ViewItem).ToArray());
        }
    }
}
