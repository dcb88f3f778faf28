using System.Windows;
using System.Windows.Controls;
using Daltemex.Controls.MoxieTreeControl;

namespace Daltemex.Studio.Sidebar
{
    /// <summary>
    /// The Studio's sidebar: the modules and their open documents (AllTree), or only the modules' entries when it is
    /// collapsed (IconsTree), with the details of the selected entry below. Selecting an entry selects its module
    /// (SidebarHelper).
    /// </summary>
    public partial class SidebarControl : UserControl
    {
        private SidebarItem _selectedItem;

        public SidebarControl()
        {
            InitializeComponent();
            Data = new Data();
            _AllTree.Items = Data.All;
            _IconsTree.Items = Data.Icons;
            // The trees build their nodes from the lists, so they are built again as the lists change.
            Data.All.CollectionChanged += (sender, e) => _AllTree.Refresh();
            Data.Icons.CollectionChanged += (sender, e) => _IconsTree.Refresh();
            SidebarHelper.Setup(_AllTree);
            SidebarHelper.Setup(_IconsTree);
            _AllTree.SelectedItemChanged += Tree_SelectedItemChanged;
            _IconsTree.SelectedItemChanged += Tree_SelectedItemChanged;
            _Details._NameLabel.Text = "Name:";
            _Details._VersionLabel.Text = "Version:";
            ShowDetails(null);
        }

        public Data Data { get; private set; }

        public ModuleTree AllTree
        {
            get { return _AllTree; }
        }

        public ModuleTree IconsTree
        {
            get { return _IconsTree; }
        }

        /// <summary>The selected entry; its details show below the trees.</summary>
        public SidebarItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                ShowDetails(value);
            }
        }

        /// <summary>Collapsed, the sidebar lists only the modules (IconsTree).</summary>
        public bool IsCollapsed
        {
            get { return _IconsTree.Visibility == Visibility.Visible; }
            set
            {
                _IconsTree.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                _AllTree.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                Profile.Current.SideBarCollapsed = value;
            }
        }

        public bool DetailsShowing
        {
            get { return _Details.Showing; }
            set { _Details.Showing = value; }
        }

        internal void UpdateStudioStyle(bool useModernView)
        {
            _Details.UpdateStudioStyle(useModernView);
        }

        private void ShowDetails(SidebarItem item)
        {
            var properties = item == null ? null : item.ModuleProperties;
            _Details._Name.Text = item == null ? string.Empty : item.Name;
            _Details._Version.Text = properties == null ? string.Empty : properties.Version;
            _Details._Image.Source = properties == null ? null : properties.LargeIcon;
            _Details._MoreDetails.Text = item == null || properties != null ? string.Empty : item.ItemState.ToString();
            _Details._DescriptionLabel.Text = item == null ? string.Empty : item.Description;
            _Details._LastUsed.Text = properties == null || string.IsNullOrEmpty(properties.LastUsed) ? string.Empty : "Last used: " + properties.LastUsed;
        }

        private void Tree_SelectedItemChanged(object sender, RoutedTreeItemEventArgs<SidebarItem> e)
        {
            if (e.NewItem != null)
            {
                SelectedItem = e.NewItem;
            }
        }
    }
}
