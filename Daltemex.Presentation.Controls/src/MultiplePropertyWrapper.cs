/*
 * Keeps one property-grid entry that can stand for any of several dependency properties, choosing
 * which one from the manager's current selection. Each time the selection changes, the candidate
 * list is narrowed to the properties that every selected object's type owns. The first survivor
 * becomes the edited property, and its name and description come from string resources. With no
 * survivor or no selection, the default name and description are shown instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using Daltemex.Data;

namespace Daltemex.Presentation.Controls
{
    public sealed partial class MultiplePropertyWrapper : PropertyWrapper
    {
        public IEnumerable<DependencyProperty> Properties { get; private set; }
        public string DefaultName { get; set; }
        public string DefaultDescription { get; set; }

        public MultiplePropertyWrapper(string defaultName, string defaultDescription, IEnumerable<DependencyProperty> properties, PropertyGroup group, IPropertyManager manager)
            : base(defaultName, defaultDescription, group, manager)
        {
            this.DefaultName = defaultName;
            this.DefaultDescription = defaultDescription;
            this.Properties = properties;
        }

        protected override void OnSelectedItemsChanged()
        {
            if (Manager.SelectedItems.Count > 0)
            {
                // A copy, so removals leave Properties untouched; order is kept, so the earliest
                // listed common property wins.
                List<DependencyProperty> possibleProperties = new List<DependencyProperty>(Properties);
                foreach (DependencyObject target in Manager.SelectedItems)
                {
                    IEnumerable<DependencyProperty> targetProperties = PropertyManager.GetPropertiesForOwner(target.GetType());
                    for (int i = 0; i < possibleProperties.Count; i++)
                    {
                        if (!targetProperties.Contains(possibleProperties[i]))
                        {
                            possibleProperties.RemoveAt(i);
                            // Step back so the item that shifted into slot i is tested too; for
                            // example, removing index 1 of [A,B,C] moves C to index 1.
                            i--;
                        }
                    }
                    if (possibleProperties.Count == 0)
                    {
                        // Once no candidates are left, no later target can add one back, so the
                        // remaining targets are skipped.
                        break;
                    }
                }
                if (possibleProperties.Count > 0)
                {
                    SetProperty(possibleProperties[0]);
                }
                else
                {
                    SetProperty(null);
                }
            }
            else
            {
                SetProperty(null);
            }
            // The base notification runs only after Property, Name and Description have been
            // updated.
            base.OnSelectedItemsChanged();
        }

        private void SetProperty(DependencyProperty property)
        {
            this.Property = property;
            if (property != null)
            {
                this.Name = GetPropertyName(property);
                this.Description = GetPropertyDescription(property);
            }
            else
            {
                this.Name = this.DefaultName;
                this.Description = this.DefaultDescription;
            }
        }

        private string GetPropertyDescription(DependencyProperty property)
        {
            // The description key is the property name plus the suffix Description, so Width gives
            // WidthDescription.
            return ZoneResourcesHelper.GetPropertyDescritpionString(property.Name + "Description");
        }

        private string GetPropertyName(DependencyProperty property)
        {
            return ZoneResourcesHelper.GetPropertyString(property.Name);
        }
    }
}
