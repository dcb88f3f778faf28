/*
 * Maps dependency properties and value types to editor DataTemplates drawn from one shared
 * ResourceDictionary, caching each answer in static dictionaries. The dictionary and both caches
 * are created together on first use by any public member, so callers need no setup step.
 * GetTemplate(DependencyProperty) tries a per-property resource key first and otherwise defers to
 * GetTemplate(Type), so property lookups also fill the type cache. GetTemplate(string) reads the
 * dictionary directly without caching.
 */
namespace Daltemex.Presentation.Controls
{
    using Daltemex.Presentation.Media3D;
    using Daltemex.Presentation.Transitions;
    using Daltemex.Presentation.Zones;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Effects;

    /// <summary>
    /// Cached EditorTemplates. Provides access to editor templates. Performance is expected to be better by lookup
    /// if the dictionary is very large.
    /// </summary>
    public static class EditorTemplateCache
    {
        #region Private Members

        /// <summary>
        /// Relative pack-style component URI, resolved by Application.LoadComponent in
        /// LoadDictionary.
        /// </summary>
        private const string ResourceLocation = "/Daltemex.Presentation.Controls;Component/EditorResources.xaml";

        /// <summary>
        /// Null until LoadDictionary runs; because the two caches are created in the same call, a
        /// non-null value also means both caches exist.
        /// </summary>
        private static ResourceDictionary _EditorDictionary;

        /// <summary>
        /// Keyed by exact Type; holds fallback results too, so an unmatched type maps to the string
        /// editor after its first lookup.
        /// </summary>
        private static Dictionary<Type, DataTemplate> _Templates;

        /// <summary>
        /// Keyed by property; unlike the type cache, a null result is stored here as well.
        /// </summary>
        private static Dictionary<DependencyProperty, DataTemplate> _PropertyTemplates;

        private static DataTemplate _EmptyTemplate;
        #endregion

        #region Public Members
        /// <summary>
        /// get property for editor dictionary
        /// </summary>
        public static ResourceDictionary EditorDictionary
        {
            get
            {
                if (_EditorDictionary == null)
                {
                    LoadDictionary();
                }
                return _EditorDictionary;
            }
        }

        /// <summary>
        /// Gets the empty editor template.
        /// </summary>
        public static DataTemplate EmptyTemplate
        {
            get
            {
                if (_EmptyTemplate == null)
                {
                    // Created once and shared; it has no VisualTree, so applying it shows nothing.
                    _EmptyTemplate = new DataTemplate();
                }

                return _EmptyTemplate;
            }
        }

        /// <summary>
        /// Gets the appropriate template for the indicated property.
        /// </summary>
        /// <param name="property">
        /// The property to be edited.
        /// </param>
        /// <returns>
        /// The template to be used or null if no match is found.
        /// </returns>
        public static DataTemplate GetTemplate(DependencyProperty property)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            // ensure that the dictionary is loaded.
            if (_EditorDictionary == null)
            {
                LoadDictionary();
            }

            // A cached entry is returned even when it is null, so a property with no editor is not
            // looked up again.
            if (_PropertyTemplates.ContainsKey(property))
            {
                return _PropertyTemplates[property];
            }

            DataTemplate target = null;
            // For an owner type named Foo and a property named Bar, the key is "Foo.BarEditor".
            string resourceString = string.Format("{0}.{1}Editor", property.OwnerType.Name, property.Name);
            // These four properties always use "RotationEditor"; this test comes before the
            // per-property key, so a per-property resource for them is never consulted.
            if (property == PanelZone.RotationAngleProperty ||
                property == ZoneSceneElement.RotationXAxisProperty ||
                property == ZoneSceneElement.RotationYAxisProperty ||
                property == ZoneSceneElement.RotationZAxisProperty)
            {
                target = _EditorDictionary["RotationEditor"] as DataTemplate;
            }
            else if (_EditorDictionary.Contains(resourceString))
            {
                target = _EditorDictionary[resourceString] as DataTemplate;
            }
            else
            {
                // Falls back to matching on the property's value type; that result is cached under
                // the type as well as under the property below.
                target = GetTemplate(property.PropertyType);
            }

            if (_PropertyTemplates != null)
                // cache the result
                _PropertyTemplates.Add(property, target);

            return target;
        }

        /// <summary>
        /// Find targeted data template. Proves performance to GetTemplate in dictionary.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>the data template.</returns>
        public static DataTemplate GetTemplate(Type type)
        {
            if (_EditorDictionary == null)
            {
                LoadDictionary();
            }

            // if the template was previously discovered return it.
            if (_Templates.ContainsKey(type))
            {
                return _Templates[type];
            }

            // try to match template by type.
            DataTemplate target = null;

            // Tests are exact type equality, so a derived type such as SolidColorBrush does not
            // match Brush and, not being an enum, ends up with the string editor.
            if (type == typeof(string))
            {
                target = _EditorDictionary["StringEditor"] as DataTemplate;
            }
            else if (type == typeof(int))
            {
                target = _EditorDictionary["IntegerEditor"] as DataTemplate;
            }
            else if (type == typeof(double))
            {
                target = _EditorDictionary["DoubleEditor"] as DataTemplate;
            }
            else if (type == typeof(bool))
            {
                target = _EditorDictionary["BooleanEditor"] as DataTemplate;
            }
            else if (type == typeof(TimeSpan))
            {
                target = _EditorDictionary["TimeSpanEditor"] as DataTemplate;
            }
            else if (type == typeof(DateTime))
            {
                target = _EditorDictionary["DateTimeEditor"] as DataTemplate;
            }
            else if (type == typeof(Color))
            {
                target = _EditorDictionary["ColorEditor"] as DataTemplate;
            }
            else if (type == typeof(Transition))
            {
                target = _EditorDictionary["TransitionEditor"] as DataTemplate;
            }
            else if (type == typeof(ZoneEffect))
            {
                target = _EditorDictionary["EffectsEditor"] as DataTemplate;
            }
            else if (type == typeof(Brush))
            {
                target = _EditorDictionary["BrushEditor"] as DataTemplate;
            }
            else if (type == typeof(Rect) || type == typeof(Rect?))
            {
                // The nullable forms of Rect and Thickness share the editor of the plain struct.
                target = _EditorDictionary["RectangleEditor"] as DataTemplate;
            }
            else if (type == typeof(Thickness) || type == typeof(Thickness?))
            {
                target = _EditorDictionary["ThicknessEditor"] as DataTemplate;
            }
            else if (type == typeof(FontFamily))
            {
                target = _EditorDictionary["FontFamilyEditor"] as DataTemplate;
            }
            else if (type.IsEnum)
            {
                // Enum editors are built in code: a ComboBox whose items are all values of the
                // enum, styled by EnumComboBoxStyle, giving each enum type its own cached
                // template.
                target = new DataTemplate();
                target.VisualTree = new FrameworkElementFactory(typeof(ComboBox));
                target.VisualTree.SetValue(ItemsControl.ItemsSourceProperty, Enum.GetValues(type));
                target.VisualTree.SetValue(ComboBox.StyleProperty, _EditorDictionary["EnumComboBoxStyle"] as Style);
            }
            else
            {
                // fall back to the default editor.
                target = GetTemplate(typeof(string));
            }

            // Null results are not cached, so a type whose resource is missing is looked up again
            // on every call.
            if (target != null)
                // cache the template.
                _Templates.Add(type, target);

            return target;
        }

        private static void LoadDictionary()
        {
            // The two caches are replaced with empty ones whenever the dictionary is loaded,
            // keeping them in step with it.
            _EditorDictionary = Application.LoadComponent(new Uri(ResourceLocation, UriKind.Relative)) as ResourceDictionary;
            _Templates = new Dictionary<Type, DataTemplate>();
            _PropertyTemplates = new Dictionary<DependencyProperty, DataTemplate>();
        }

        /// <summary>
        /// Get an editor template from the cache.
        /// </summary>
        /// <param name="lookup">The name of the editor.</param>
        /// <returns>the data template or null if not found.</returns>
        public static DataTemplate GetTemplate(string lookup)
        {
            if (_EditorDictionary == null)
            {
                LoadDictionary();
            }
            // Not cached; the as cast gives null when the resource is not a DataTemplate.
            return _EditorDictionary[lookup] as DataTemplate;
        }

        #endregion
    }
}
