/*
 * Shows the module permissions of one chosen identity in a grid of ItemPermissionByGroup rows.
 * Selecting an identity pushes it into every row. Each row then picks that identity's entry from
 * its permission list and raises a Perm change, so AccessAttributesToImageConverter redraws the
 * ticks. The ModulesPermissionsDataModel supplies the cached lists and must be set before they are
 * read. The button asks it to refresh its cache.
 */
using Daltemex.BackboneShared;
using Daltemex.Controls;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;
using Daltemex.Shared;
using Daltemex.Shared.Guids;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Interaction logic for PermissionPanelModulesByIdentity.xaml
    /// </summary>
    public partial class PermissionPanelModulesByIdentity : UserControl
    {
        /// <summary>
        /// Rows owned by the panel. Identity changes from the list are applied to these rows only.
        /// </summary>
        ObservableCollection<ItemPermissionByGroup> _AllItemPermissions = new ObservableCollection<ItemPermissionByGroup>();

        StandardGridControl _standardGrid;
        
        private ModulesPermissionsDataModel _ModulesPermissionModel;
        public ModulesPermissionsDataModel ModulesPermissionModel
        {
            get { return _ModulesPermissionModel; }
            set { _ModulesPermissionModel = value; }
        }

        public ObservableCollection<DataItemPermissions> AllModulePermissionList
        {
            // Reads through the model and fails with a NullReferenceException while the model is
            // unset.
            get { return ModulesPermissionModel.ModulesCachedPermissions; }
        }

        public ObservableCollection<ItemPermissionByGroup> AllItemPermissions
        {
            get { return _AllItemPermissions; }
        }

        public ListBox ListBoxIdentities
        {
            get
            {
                return this._ListBoxIdentities;
            }
        }

        public bool IsGridSelectionActive
        {
            get
            {
                if (_standardGrid != null && _standardGrid.SelectedItems.Count > 0 && SelectedIdentity != null)
                {
                    return true;
                }
                return false;
            }
        }

        public System.Collections.IList SelectedGridItems
        {
            get
            {
                if (_standardGrid != null)
                {
                    return _standardGrid.SelectedItems;
                }
                return null;
            }
        }


        public Daltemex.BackboneShared.Identity SelectedIdentity
        {
            get
            {
                if (_ListBoxIdentities != null)
                {
                    return _ListBoxIdentities.SelectedItem as Daltemex.BackboneShared.Identity;
                }
                return null;
            }
        }


        public PermissionPanelModulesByIdentity()
        {
            InitializeComponent();
        }

        public PermissionPanelModulesByIdentity(ModulesPermissionsDataModel model)
        {
            // The model is set before InitializeComponent, so bindings created during it can
            // already read it.
            ModulesPermissionModel = model;
            InitializeComponent();
        }

        private void _ListBoxIdentities_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Daltemex.BackboneShared.Identity selectedIdentity = _ListBoxIdentities.SelectedItem as Daltemex.BackboneShared.Identity;
            // Clearing the selection leaves every row on its previous identity.
            if (selectedIdentity != null)
            {
                foreach (ItemPermissionByGroup item in AllItemPermissions)
                {
                    // The CurentId setter re-runs each row's Filter.
                    item.CurentId = selectedIdentity;
                }
            }
        }

        bool CustomFilter(object obj)
        {
            DataItemPermissions d = obj as DataItemPermissions;
            Daltemex.BackboneShared.Identity id = _ListBoxIdentities.SelectedItem as Daltemex.BackboneShared.Identity;
            // Matches on name only, unlike the four-field matches elsewhere, so same-named
            // identities from different domains all pass.
            IdentityAccessHolder pi = d.PermissionList.Where(p => p.CoreIdentity.Name == id.Name).FirstOrDefault<IdentityAccessHolder>();
            if(pi != null)
            {
                return true;
            }
            return false;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _ModulesPermissionModel.RefreshCachedPermissions();
        }

        private void PermisionGridControl_GridLoaded(object sender, RoutedEventArgs e)
        {

            _standardGrid = sender as StandardGridControl;
        }

        private void PermisionGridControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _standardGrid = sender as StandardGridControl;
            // The grid gets the rows as its Binding only when its DataContext is that row
            // collection. Any other context leaves Binding unchanged.
            if (_standardGrid.DataContext is ObservableCollection<ItemPermissionByGroup>)
            {
                _standardGrid.Binding = (ObservableCollection<ItemPermissionByGroup>)_standardGrid.DataContext;
            }
        }
    }

    /// <summary>
    /// values[0] is the identity, values[1] maps pointers to permission lists, and values[2] holds
    /// the items. It returns one row per item, in item order, with Perm null when the identity has
    /// no entry.
    /// </summary>
    public class GetPermissionByIdentityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Daltemex.BackboneShared.Identity rController = values[0] as Daltemex.BackboneShared.Identity;
            HybridDictionary<BackboneDataPointer, DataItemPermissions> permList = values[1] as HybridDictionary<BackboneDataPointer, DataItemPermissions>;
            ObservableCollection<BackboneDataItem> objList = values[2] as ObservableCollection<BackboneDataItem>;
            if (rController == null || permList == null || objList == null)
            {
                return null;
            }
            List<ItemPermissionByGroup> resultEntries = new List<ItemPermissionByGroup>();
            ObservableCollection<IdentityAccessHolder> setEntries;
            IdentityAccessHolder matchPermEntry;
            foreach (BackboneDataItem item in objList)
            {
                // Each item's list is looked up by its Pointer in the dictionary.
                setEntries = permList[item.Pointer].PermissionList;
                matchPermEntry = setEntries.Where(permi => (string.Compare(permi.CoreIdentity.Name, rController.Name) == 0
                                                                && string.Compare(permi.CoreIdentity.Domain, rController.Domain) == 0
                                                                && string.Compare(permi.CoreIdentity.Forest, rController.Forest) == 0
                                                                && permi.CoreIdentity.TypeOfIdentity == rController.TypeOfIdentity)).FirstOrDefault<IdentityAccessHolder>();
                // These rows set only Pointer and Perm. PermList and CurentId stay null, so their
                // Filter does nothing until both are set.
                resultEntries.Add(new ItemPermissionByGroup() { Pointer = item.Pointer, Perm = matchPermEntry });
            }
            return resultEntries;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// One grid row: a data pointer and the chosen identity's entry from that row's permission
    /// list. Perm is kept in step by Filter.
    /// </summary>
    public class ItemPermissionByGroup : System.ComponentModel.INotifyPropertyChanged
    {
        
        private BackboneDataPointer _Pointer;

        public BackboneDataPointer Pointer
        {
            get { return _Pointer; }
            set 
            { 
                _Pointer = value;
                OnNotifyPropertyChange("Pointer");
            }
        }

        private DataItemPermissions _PermList;
        public DataItemPermissions PermList
        {
            get { return _PermList; }
            set 
            {
                _PermList = value;
                if(_PermList != null)
                {
                    // Any property change on the list re-runs Filter, so Perm follows updated
                    // permissions.
                    _PermList.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_PermList_PropertyChanged);
                }
            }
        }

        void _PermList_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Filter();
        }

        Daltemex.BackboneShared.Identity _curentId;
        public Daltemex.BackboneShared.Identity CurentId
        {
            get { return _curentId; }
            set 
            { 
                _curentId = value;
                // Setting an identity re-runs Filter at once. If PermList is still null, it waits
                // until the list arrives.
                Filter();
            }
        }


        IdentityAccessHolder _Perm;
        public IdentityAccessHolder Perm
        {
            get { return _Perm; }
            set 
            { 
                _Perm = value;
                OnNotifyPropertyChange("Perm");
            }
        }

        void OnNotifyPropertyChange(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }



        /// <summary>
        /// Does nothing until both a permission list and an identity are set. Otherwise Perm
        /// becomes the entry matched by name, domain, forest and identity type, or null, and that raises a change so the tick images
        /// rebind.
        /// </summary>
        void Filter()
        {
            if (PermList == null || CurentId == null)
            {
                return;
            }
            IdentityAccessHolder pi = PermList.PermissionList.Where(i => (string.Compare(i.CoreIdentity.Name, CurentId.Name) == 0
                                                                && string.Compare(i.CoreIdentity.Domain, CurentId.Domain) == 0
                                                                && string.Compare(i.CoreIdentity.Forest, CurentId.Forest) == 0
                                                                && i.CoreIdentity.TypeOfIdentity == CurentId.TypeOfIdentity)).FirstOrDefault<IdentityAccessHolder>();
            Perm = pi; 
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }

    public class AccessAttributesToImageConverter : IValueConverter
    {
        public static BitmapImage GetImageFromLocalResource(string ImgFileName)
        {
            string[] names = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split(new char[] { ',' });
            if (names.Length > 0)
            {
                return new BitmapImage(new Uri(string.Format("/{0};Component/{1}", names[0], ImgFileName), UriKind.Relative));
            }
            return null;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string filter = parameter as string;
            Daltemex.BackboneShared.PermissionEntry sender = value as Daltemex.BackboneShared.PermissionEntry;
            if (sender == null || string.IsNullOrEmpty(filter) )
            {
                return null;
            }
            Daltemex.Common.AccessAttributes at = sender.Access;
            // The tick image is loaded before the switch and returned only when the requested bits
            // are set.
            BitmapImage imgTrue = Daltemex.Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/Connection/True_Small");


            switch (filter)
            {
                case "ModuleAccess":
                    // "ModuleAccess" is shown by the Read bit alone.
                    if ((at & Daltemex.Common.AccessAttributes.Read) == Daltemex.Common.AccessAttributes.Read)
                    {
                        return imgTrue;
                    }
                    break;
                case "ViewPermission":
                    if ((at & Daltemex.Common.AccessAttributes.ViewPermission) == Daltemex.Common.AccessAttributes.ViewPermission)
                    {
                        return imgTrue;
                    }
                    break;
                case "ChangePermission":
                    // Needs both bits. For example, ChangePermission alone gives null, while
                    // ChangePermission together with ViewPermission gives the tick.
                    if ((at & (Daltemex.Common.AccessAttributes.ChangePermission | Daltemex.Common.AccessAttributes.ViewPermission)) == (Daltemex.Common.AccessAttributes.ChangePermission | Daltemex.Common.AccessAttributes.ViewPermission))
                    {
                        return imgTrue;
                    }
                    break;

            }
            // Unknown parameters and unset bits give no image.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
