/*
 * Picks a DataTemplate for an item by its runtime type, looking up a key built from the type's
 * name in a XAML resource dictionary loaded from this assembly. The dictionary and a per-type
 * cache of found templates are static, so every selector instance shares them. Both are created
 * together on first use by either public method.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Presentation.Controls
{
    public class ActionTemplateSelector : DataTemplateSelector
    {
        #region Publics

        public static Style GetTextBoxAutoToolTipStyle()
        {
            if (_ResourceDictionary == null)
            {
                LoadDictionary();
            }

            return _ResourceDictionary["TextBoxAutoToolTipStyle"] as Style;
        }
        #endregion  Publics

        #region System.Windows.Controls.DataTemplateSelector

        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {

            if (item != null)
            {
                Type type = item.GetType();

                // Both static fields are set together in LoadDictionary, so checking the
                // dictionary alone is enough to know the cache exists too.
                if (_ResourceDictionary == null)
                {
                    LoadDictionary();
                }

                if (_Templates.ContainsKey(type))
                {
                    return _Templates[type];
                }
                else
                {
                    DataTemplate dataTemplate = null;
                    // An item of type DelayAction looks up the key "DelayActionTemplate"; the
                    // namespace plays no part.
                    string key = type.Name + "Template";

                    if (_ResourceDictionary.Contains(key) == true)
                    {
                        dataTemplate = _ResourceDictionary[key] as DataTemplate;
                    }

                    if (dataTemplate != null)
                    {
                        // Only found templates are cached; a type with no matching entry is looked
                        // up in the dictionary again on every call.
                        _Templates.Add(type, dataTemplate);

                        return dataTemplate;
                    }
                }
            }

            return base.SelectTemplate(item, container);
        }

        #endregion  System.Windows.Controls.DataTemplateSelector

        #region Privates

        private static void LoadDictionary()
        {
            _ResourceDictionary = Application.LoadComponent(new Uri("/Daltemex.Presentation.Controls;Component/Actions/ActionTemplateResources.xaml", UriKind.Relative)) as ResourceDictionary;
            _Templates = new Dictionary<Type, DataTemplate>();
        }

        private static ResourceDictionary _ResourceDictionary;
        private static Dictionary<Type, DataTemplate> _Templates;

        #endregion
    }
}
