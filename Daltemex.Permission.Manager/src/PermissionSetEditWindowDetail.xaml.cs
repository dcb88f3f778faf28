/*
 * Edits the permission entries of a PermissionSetData in a dialog window. The PermissionData
 * dependency property holds the object being edited, and its CLR setter moves a PropertyChanged
 * subscription from the old value to the new one. Add opens an identity picker and appends an
 * IdentityAccessHolder for each newly picked identity straight into
 * PermissionData.PermissionSet.PermissionList, which the list box then shows. Remove only
 * collapses the selected rows and records them. OK and Apply close the window and leave whatever
 * Add changed in place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Daltemex.BackboneShared;
using Daltemex.Common;
using Daltemex.Data;

namespace Daltemex.Permission.Manager
{
    public partial class PermissionSetEditWindowWithSelectionDetail : Window
    {
        /// <summary>
        /// Registered under the name "PermissionData", the same name as the CLR wrapper below. WPF
        /// bindings and XAML set the value through SetValue directly, so only assignments made
        /// through the PermissionData property in code attach pd_PropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ProgressDataProperty =
        DependencyProperty.Register("PermissionData", typeof(PermissionSetData), typeof(PermissionSetEditWindowWithSelectionDetail),
            new UIPropertyMetadata(null, PermissionDataPropertyChanged));

        public BackboneConnection Connection { get; set; }

        private static void PermissionDataPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            object newValue = e.NewValue;
        }

        public PermissionSetData PermissionData
        {
            get { return GetValue(ProgressDataProperty) as PermissionSetData; }
            // Detaches from the current value before replacing it, then reads the property again
            // so the handler goes onto the new value; assigning null leaves no subscription.
            set
            {
                if (PermissionData != null)
                {
                    PermissionData.PropertyChanged -= pd_PropertyChanged;
                }
                SetValue(ProgressDataProperty, value);
                if (PermissionData != null)
                {
                    PermissionData.PropertyChanged += pd_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Holds only the holders created by the latest Add click, because each click clears it
        /// first; _RemovedItems instead keeps accumulating across Remove clicks.
        /// </summary>
        private List<object> _AddedItems = new List<object>();
        private List<object> _RemovedItems = new List<object>();
        private List<object> _ChangedItems = new List<object>();

        public PermissionSetEditWindowWithSelectionDetail()
        {
            InitializeComponent();
        }

        private void pd_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        private void _PermissionEditWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }

        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            _AddedItems.Clear();

            SelectIdentityWindow window = new SelectIdentityWindow();
            // The picker is owned by the application's main window rather than by this dialog, and
            // ShowDialog blocks until the picker closes.
            window.Owner = System.Windows.Application.Current.MainWindow;
            window.ShowDialog();

            // A null or false DialogResult, or an empty selection, leaves the permission list
            // untouched and _AddedItems empty.
            if (window.DialogResult != null)
            {
                if (window.DialogResult.Value)
                {
                    List<Identity> selectedIdentities = window.SelectedIdentities;
                    if (selectedIdentities != null && selectedIdentities.Count > 0)
                    {
                        // PermissionData must be set before Add is used. A missing PermissionSet
                        // is replaced by a new empty DataItemPermissions so the loop below has a
                        // list to add to.
                        if (PermissionData.PermissionSet == null)
                        {
                            DataItemPermissions dataItemPermissions = new DataItemPermissions();
                            PermissionData.PermissionSet = dataItemPermissions;
                            PermissionData.PermissionSet.PermissionList.Clear();
                        }

                        // Each selected identity not yet in the list is added with default rights,
                        // matched on name, type, forest and domain, and tracked as added.
                        foreach (var identity in selectedIdentities)
                        {
                            if (!PermissionData.PermissionSet.PermissionList.Any(id => id.CoreIdentity.Name == identity.Name && id.CoreIdentity.TypeOfIdentity == identity.TypeOfIdentity && id.CoreIdentity.Forest == identity.Forest && id.CoreIdentity.Domain == identity.Domain))
                            {
                                var holder = new IdentityAccessHolder(identity);
                                PermissionData.PermissionSet.PermissionList.Add(holder);
                                _AddedItems.Add(holder);
                            }
                        }
                        // Points the list box at the permission list, which also covers a
                        // PermissionSet created just above.
                        listBoxUsersOrGroups.ItemsSource = PermissionData.PermissionSet.PermissionList;
                    }
                }
            }
        }

        private void buttonRemove_Click(object sender, RoutedEventArgs e)
        {
            // Removal only hides rows and records them in _RemovedItems. The bound permission list
            // still holds the items. A row with no generated container yields null here and is
            // not hidden.
            foreach (object selectedItem in listBoxUsersOrGroups.SelectedItems)
            {
                _RemovedItems.Add(selectedItem);
                ListBoxItem lbItem = listBoxUsersOrGroups.ItemContainerGenerator.ContainerFromItem(selectedItem) as ListBoxItem;
                if (lbItem != null)
                {
                    lbItem.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// There is no separate commit step: Add already wrote into PermissionData.PermissionSet,
        /// so closing keeps those entries. Apply behaves the same way.
        /// </summary>
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
        }

        private void buttonApply_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CheckBox_SourceUpdated(object sender, DataTransferEventArgs e)
        {
        }
    }
}
