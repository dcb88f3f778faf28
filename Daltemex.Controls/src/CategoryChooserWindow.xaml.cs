/*
 * Lets the user tick category fields shown by a PropertyWindow, and keeps a window-level
 * AllSelected flag in step with the ticked state of the fields in the selected group. Check boxes
 * raise two routed commands that are handled here. One flips every field of a group and the other
 * flips a single field; both write IsSelected on CategoryFieldWrapper items and then set or
 * recompute AllSelected. Properties must be assigned before SelectedFields is set, and the
 * selection is read back by filtering Properties for wrappers whose IsSelected is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Daltemex.Controls
{
    public sealed class CategoryChooserWindow : PropertyWindow
    {
        /// <summary>
        /// Reading builds a new list each time from the wrappers in Properties that have IsSelected
        /// true, dropping duplicates by their default equality; writing goes through SelectFields.
        /// </summary>
        public IList<CategoryFieldWrapper> SelectedFields
        {
            get
            {
                var fieldsList = Properties.OfType<CategoryFieldWrapper>().Distinct();
                var selectedFieldsList = fieldsList.Where(f => f.IsSelected);
                return selectedFieldsList.ToList();
            }
            set
            {
                SelectFields(value);
            }
        }

        /// <summary>
        /// A null list deselects every wrapper. Otherwise, wrappers whose Name matches one in the
        /// list, ignoring case under the current culture, are selected and all others keep their
        /// current state, so this adds to the selection rather than replacing it. Throws when
        /// Properties is null.
        /// </summary>
        private void SelectFields(IList<CategoryFieldWrapper> fields)
        {
            if (Properties != null)
            {
                if (fields == null)
                {
                    foreach (CategoryFieldWrapper field in Properties.OfType<CategoryFieldWrapper>())
                    {
                        field.IsSelected = false;
                    }
                }
                else
                {
                    var fieldNames = fields.Select(f => f.Name);
                    var selectedFields = Properties
                        .OfType<CategoryFieldWrapper>()
                        .Where(p => fieldNames.Contains(p.Name, StringComparer.CurrentCultureIgnoreCase));

                    foreach (CategoryFieldWrapper field in selectedFields)
                    {
                        field.IsSelected = true;
                    }
                }
            }
            else
            {
                throw new InvalidOperationException("Properties must be assigned before assigning the selected fields.");
            }
        }

        /// <summary>
        /// Defaults to false; the handlers below write it when a group's or a field's selection
        /// changes.
        /// </summary>
        public static readonly DependencyProperty AllSelectedProperty =
            DependencyProperty.Register("AllSelected", typeof(Boolean), typeof(CategoryChooserWindow), new UIPropertyMetadata(false));

        public Boolean AllSelected
        {
            get
            {
                return (Boolean)GetValue(AllSelectedProperty);
            }
            set
            {
                SetValue(AllSelectedProperty, value);
            }
        }

        public CategoryChooserWindow()
        {
            CommandBindings.Add(new CommandBinding(SelectorFieldWrapperCommands.ToggleAllGroupFieldsSelection, ExecuteToggleAllFields));
            CommandBindings.Add(new CommandBinding(SelectorFieldWrapperCommands.ToggleFieldSelection, ExecuteToggleField));
            Resources.MergedDictionaries.Add(ResourceManager.Resources);

            HeaderTemplate = ResourceManager.MetadataFieldSelectorHeaderTemplate;
            HeaderTemplateSelector = null;
            PropertyTemplate = ResourceManager.SelectorFieldWrapperDataTemplate;
        }

        /// <summary>
        /// AllSelected is recomputed for the new group before the base notification runs.
        /// </summary>
        protected override void OnSelectedGroupChanged()
        {
            CollectionViewGroup group = SelectedGroup as CollectionViewGroup;

            UpdateAllSelectedFromGroupItems(group);

            base.OnSelectedGroupChanged();
        }

        /// <summary>
        /// Linq All returns true when a group has no wrapper items, so an empty group reports
        /// AllSelected; a null group, or a SelectedGroup that is not a CollectionViewGroup, reports
        /// false.
        /// </summary>
        private void UpdateAllSelectedFromGroupItems(CollectionViewGroup group)
        {
            if (group != null)
            {
                AllSelected = group.Items.OfType<CategoryFieldWrapper>().All(f => f.IsSelected);
            }
            else
            {
                AllSelected = false;
            }
        }

        /// <summary>
        /// The group comes from the originating CheckBox's DataContext, not from SelectedGroup.
        /// e.Parameter is unboxed to Boolean before any check, so a missing or non-Boolean
        /// parameter throws.
        /// </summary>
        private void ExecuteToggleAllFields(object sender, ExecutedRoutedEventArgs e)
        {
            CheckBox src = e.OriginalSource as CheckBox;
            Boolean newState = (Boolean)e.Parameter;

            if (src != null)
            {
                CollectionViewGroup group = src.DataContext as CollectionViewGroup;

                if (group != null)
                {
                    foreach (CategoryFieldWrapper field in group.Items.OfType<CategoryFieldWrapper>())
                    {
                        field.IsSelected = newState;
                    }

                    AllSelected = newState;
                }
            }
        }

        private void ExecuteToggleField(object sender, ExecutedRoutedEventArgs e)
        {
            CheckBox src = e.OriginalSource as CheckBox;
            Boolean newState = (Boolean)e.Parameter;

            if (src != null)
            {
                CategoryFieldWrapper field = src.DataContext as CategoryFieldWrapper;

                if (field != null)
                {
                    field.IsSelected = newState;

                    // Unticking one field always makes AllSelected false without a scan; ticking
                    // needs the whole selected group rechecked, since other fields may still be
                    // unticked.
                    if (newState == false)
                    {
                        AllSelected = false;
                    }
                    else
                    {
                        CollectionViewGroup group = SelectedGroup as CollectionViewGroup;
                        UpdateAllSelectedFromGroupItems(group);
                    }
                }
            }
        }
    }
}
