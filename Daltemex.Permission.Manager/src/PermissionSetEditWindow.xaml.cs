/*
 * Dialog that edits the access rights of one or more identities on a single folder or data item.
 * Callers set Connection and EditItems first, then PermissionData. That assignment computes
 * PermissionSetting from the edit items and PermissionControler from the caller's own rights on
 * the target. On OK, the settings are written through Connection.SetPermissions for each edit
 * item: merged per identity when some setting is three-state, or as one shared value otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Controls;

using Daltemex.BackboneShared;

namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Interaction logic for PermissionEditWindow.xaml
    /// </summary>
    public partial class PermissionSetEditWindow : Window
    {


        #region Private Members

        // Some private variables
        private bool _IsAddToAllDescendandsCkecked;
        /// <summary>
        /// Backing flag for the visibility of the apply-to-descendants checkbox;
        /// ComputePermissionControler clears it for data items.
        /// </summary>
        private bool _IsAddToAllDescendandsVisible;

        #endregion
        #region Constructors

        public PermissionSetEditWindow()
        {
            InitializeComponent();

            // Starts with every option denied, so nothing is allowed before PermissionData
            // supplies the real rights.
            this.PermissionControler = new AccessAtributesContainer { ChangeMetadata = false, ChangePermission = false, Delete = false, Read = false, ViewPermission = false };
        }

        #endregion
        #region Properties

        /// <summary>
        /// The setter pushes the value to the checkbox. The OK handler reads the checkbox itself,
        /// so the user's clicks count even though they never update this field.
        /// </summary>
        internal bool IsAddToAllDescendandsCkecked
        {
            get { return _IsAddToAllDescendandsCkecked; }
            set { _IsAddToAllDescendandsCkecked = value;
                this._CheckBoxApplyToDescendants.IsChecked = value;
            }
        }

        public bool IsAddToAllDescendandsVisible
        {
            get { return _IsAddToAllDescendandsVisible; }
            set { _IsAddToAllDescendandsVisible = value;
                // Uses Collapsed rather than Hidden, so the hidden checkbox takes no layout space.
                if (!_IsAddToAllDescendandsVisible)
                    this._CheckBoxApplyToDescendants.Visibility = System.Windows.Visibility.Collapsed;
                else
                    this._CheckBoxApplyToDescendants.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// The identities being edited. ComputeAccessAttributes reads this list when PermissionData
        /// is set, and the apply step makes one SetPermissions call per entry.
        /// </summary>
        public List<IdentityAccessHolder> EditItems { get { return _EditItems; } set { _EditItems = value; } }

        public BackboneConnection Connection { get; set; }

        private static void PermissionControlerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PermissionSetEditWindow control = d as PermissionSetEditWindow;

            control.PermissionControler = e.NewValue as AccessAtributesContainer;
        }

        public AccessAtributesContainer PermissionControler
        {
            get
            {
                return GetValue(PermissionControlerProperty) as AccessAtributesContainer;
            }
            set
            {
                SetValue(PermissionControlerProperty, value);
            }
        }

        /// <summary>
        /// Registered as a dependency property so WPF bindings see changes to it; the callback
        /// passes the new value back through the CLR property.
        /// </summary>
        public static readonly DependencyProperty PermissionControlerProperty = DependencyProperty.Register("PermissionControler", typeof(AccessAtributesContainer), typeof(PermissionSetEditWindow), new UIPropertyMetadata(null, new PropertyChangedCallback(PermissionControlerPropertyChanged)));

        private static void PermissionSettingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PermissionSetEditWindow control = d as PermissionSetEditWindow;

            control.PermissionSetting = e.NewValue as AccessAtributesContainer;
        }


        public AccessAtributesContainer PermissionSetting
        {
            get
            {
                return GetValue(PermissionSettingProperty) as AccessAtributesContainer;
            }
            set
            {
                SetValue(PermissionSettingProperty, value);
            }
        }

        public static readonly DependencyProperty PermissionSettingProperty = DependencyProperty.Register("PermissionSetting", typeof(AccessAtributesContainer), typeof(PermissionSetEditWindow), new UIPropertyMetadata(null, new PropertyChangedCallback(PermissionSettingPropertyChanged)));


        /// <summary>
        /// Unlike the other two dependency properties, its callback also recomputes
        /// PermissionSetting and PermissionControler.
        /// </summary>
        public static readonly DependencyProperty PermissionDataProperty = DependencyProperty.Register("PermissionData", typeof(PermissionSetData), typeof(PermissionSetEditWindow), new UIPropertyMetadata(null, new PropertyChangedCallback(PermissionDataPropertyChanged)));

        private List<IdentityAccessHolder> _EditItems = new List<IdentityAccessHolder>();

        /// <summary>
        /// Suffix of object paths that ComputePermissionControler treats as installed module items,
        /// for example a path ending in "System|Installed".
        /// </summary>
        public readonly string ModuleServerPathSuffix = "System|Installed";

        /// <summary>
        /// Both computed values read _EditItems and Connection at this moment, so those must be set
        /// before PermissionData. Later changes to EditItems are not reflected until PermissionData
        /// is set again.
        /// </summary>
        private static void PermissionDataPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PermissionSetEditWindow control = d as PermissionSetEditWindow;

            control.PermissionData = e.NewValue as PermissionSetData;

            control.PermissionSetting = PermissionManager.ComputeAccessAttributes(control._EditItems);

            control.PermissionControler = control.ComputePermissionControler();

        }
        public PermissionSetData PermissionData
        {
            get
            {
                return GetValue(PermissionDataProperty) as PermissionSetData;
            }
            // Moves the pd_PropertyChanged subscription from the old data object to the new one,
            // so only the current object feeds this window.
            set
            {
                if (PermissionData != null)
                {
                    PermissionData.PropertyChanged -= new PropertyChangedEventHandler(pd_PropertyChanged);
                }

                SetValue(PermissionDataProperty, value);

                if (PermissionData != null)
                {
                    PermissionData.PropertyChanged += new PropertyChangedEventHandler(pd_PropertyChanged);
                }
            }
        }

        #endregion private functions

        //To determine checkbox options
        private AccessAtributesContainer ComputePermissionControler()
        {
            // Returned unchanged when the target cannot be found or is neither a folder nor a
            // backbone object. In that case every option keeps the container's default value.
            AccessAtributesContainer returnObject = new AccessAtributesContainer();
            // First look up the data item

            ISupportsMetadata item = null;
            if (PermissionData.ObjectPointer.Type == PointerType.Folder)
            {
                item = Connection.GetFolder(PermissionData.ObjectPointer);
            }
            if (PermissionData.ObjectPointer.Type == PointerType.BackboneObject)
            {
                item = Connection[PermissionData.ObjectPointer] as BackboneDataItem;
            }

            if (item == null)
                return returnObject;

            if (item is BackboneDataItem)
            {
                // Only data items hide the descendants option; for folders, the visibility set by
                // the caller stays.
                IsAddToAllDescendandsVisible = false;

                //Installed module items cannot have their metadata changed or be deleted
                if (PermissionData.ObjectPointer.Path.EndsWith(ModuleServerPathSuffix))
                {
                    // Read, view and change permission are forced on here without consulting the
                    // caller's rights, and Write is left at its default.
                    returnObject.ChangeMetadata = false;
                    returnObject.Delete = false;
                    returnObject.Read = true;
                    returnObject.ViewPermission = true;
                    returnObject.ChangePermission = true;

                    return returnObject;
                }
            }

            returnObject.ChangeMetadata = BackboneDataPermissions.IsChangeMetadataPermitted(item);
            returnObject.Delete = Controls.BackboneDataPermissions.IsDeletePermitted(item);

            // Write, view permission and change permission all copy Read, so all four are on
            // exactly when the item is visible to the caller.
            returnObject.Read = BackboneDataPermissions.IsItemVisible(item);
            returnObject.Write = returnObject.Read;
            returnObject.ViewPermission = returnObject.Read;
            returnObject.ChangePermission = returnObject.Read;

            return returnObject;
        }

        private void pd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {


        }

        private void _PermissionEditWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
        }

        //Apply button clicked
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
             // Reads the checkbox directly rather than IsAddToAllDescendandsCkecked, so the user's
             // latest choice is applied.
             bool applyToSubFoldersAndItems = _CheckBoxApplyToDescendants.IsChecked.Value;

            // Changes are sent only when both the permission set and its list exist; the window
            // closes either way.
            if (this.PermissionData.PermissionSet != null)
            {    
                if (this.PermissionData.PermissionSet.PermissionList != null)
                {
                    ProcessItems(this.PermissionData.ObjectPointer, applyToSubFoldersAndItems);
                }
            }
            this.Close();
        }

        //Actual changes made to AccessAtributesContainer
        private void ProcessItems(BackboneDataPointer pointerToObject, bool applyToSubFoldersAndItems)
        {
            AccessAtributesContainer existingDetail;

            // The per-identity merge runs only when IsIsThreeStatePermissionUsed reports true for
            // PermissionSetting. Otherwise ProcessEditItems sends one combined value to every edit
            // item.
            if (AccessAtributesContainer.IsIsThreeStatePermissionUsed(this.PermissionSetting))
            {
                foreach (var item in this._EditItems)
                {
                    AccessAttributes accessSet = AccessAttributes.None;
                    // Items without a core identity are skipped and get no SetPermissions call.
                    if (item.CoreIdentity != null)
                    {


                        //Retrieve current Identity if exists - PermissionSetEditWindow does not have the information
                        existingDetail = (from id in this.PermissionData.PermissionSet.PermissionList
                                          where id.Name == item.CoreIdentity.Name && id.CoreIdentity.TypeOfIdentity == item.CoreIdentity.TypeOfIdentity
                                          && id.CoreIdentity.Domain == item.CoreIdentity.Domain && id.CoreIdentity.Forest == item.CoreIdentity.Forest
                                          select id.Permission).FirstOrDefault();

                        // The identity's current rights come from the permission set entry with
                        // the same name, identity type, domain and forest. If no entry matches,
                        // the item's own Permission is used instead.
                        if (existingDetail == null)
                              existingDetail = item.Permission; 

                        // Each attribute follows one rule: true in PermissionSetting turns the
                        // right on, null keeps the existing value, and false leaves it off.
                        // Example: with Read null, Delete true and everything else false, an
                        // existing Read of true gives ReadAccess | DeleteAccess.
                        if (existingDetail != null)
                        {
                            #region Get the user options

                            if (PermissionSetting.ChangeMetadata == null && existingDetail.ChangeMetadata == true)
                            {
                                accessSet |= AccessAttributes.UpdateAccess;
                            }
                            if (PermissionSetting.ChangeMetadata == true)
                            {
                                accessSet |= AccessAttributes.UpdateAccess;
                            }

                            if (PermissionSetting.ChangePermission == null && existingDetail.ChangePermission == true)
                            {
                                accessSet |= AccessAttributes.BackboneCoreSystemUpdatePermission;
                            }
                            if (PermissionSetting.ChangePermission == true)
                            {
                                accessSet |= AccessAttributes.BackboneCoreSystemUpdatePermission;
                            }

                            if (PermissionSetting.Delete == null && existingDetail.Delete == true)
                            {
                                accessSet |= AccessAttributes.DeleteAccess;
                            }
                            if (PermissionSetting.Delete == true)
                            {
                                accessSet |= AccessAttributes.DeleteAccess;
                            }

                            if (PermissionSetting.Read == null && existingDetail.Read == true)
                            {
                                accessSet |= AccessAttributes.ReadAccess;
                            }
                            if (PermissionSetting.Read == true)
                            {
                                accessSet |= AccessAttributes.ReadAccess;
                            }

                            if (PermissionSetting.ViewPermission == null && existingDetail.ViewPermission == true)
                            {
                                accessSet |= AccessAttributes.BackboneCoreSystemReadPermission;
                            }
                            if (PermissionSetting.ViewPermission == true)
                            {
                                accessSet |= AccessAttributes.BackboneCoreSystemReadPermission;
                            }

                            if (PermissionSetting.Write == null && existingDetail.Write == true)
                            {
                                accessSet |= AccessAttributes.Write;
                            }
                            if (PermissionSetting.Write == true)
                            {
                                accessSet |= AccessAttributes.Write;
                            }
                            #endregion
                        }

                        // If neither source had a permission, accessSet is still None, and that
                        // value is sent.
                        Connection.SetPermissions(pointerToObject, accessSet, item.CoreIdentity, applyToSubFoldersAndItems, pointerToObject.Guid);
                    }
                }
            }
            else 
            {
                this.ProcessEditItems(pointerToObject, applyToSubFoldersAndItems);
            }
        }

        private void ProcessEditItems(BackboneDataPointer pointerToObject, bool applyToSubFoldersAndItems)
        {
            // The value is computed once and applied to every edit item, so all selected
            // identities end with identical rights on the target.
            AccessAttributes accessSet = this.PermissionSetting.ConvertToAccessAttributes();

            foreach (var item in this._EditItems)
            {
                Connection.SetPermissions(pointerToObject, accessSet, item.CoreIdentity, applyToSubFoldersAndItems, pointerToObject.Guid);
            }
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
