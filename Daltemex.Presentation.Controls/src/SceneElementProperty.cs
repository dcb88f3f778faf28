/*
 * Wraps one dependency or attached property of a single SceneElement as an editable row, reading
 * and writing the value directly on that element without transactions. The constructor requires
 * both the element and the property, fills in the name, editor template and property type, and
 * then calls Initialize. The overridden GetSourceValue and CommitSourceValue route values straight
 * to the element's property.
 */
using System;
using System.Windows;
using Daltemex.Presentation.Media3D;
using Daltemex.Data;
using Daltemex.Controls;

namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// Represents either a dependency property or an attached property of a SceneElement
    /// </summary>
    public sealed class SceneElementProperty : EditPropertyItem
    {
        public static readonly DependencyProperty PropertyTypeProperty = DependencyProperty.Register(
            "PropertyType", typeof(PropertyType), typeof(SceneElementProperty),
            new UIPropertyMetadata(PropertyType.Static));

        static SceneElementProperty()
        {
            // Changing ContentTemplate on this type makes the parent remeasure, since a new
            // template can change the row's size.
            ContentTemplatePropertyKey.OverrideMetadata(typeof(SceneElementProperty),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentMeasure));
        }
        public SceneElementProperty(SceneElement element, DependencyProperty property)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }
            _Element = element;
            this.Property = property;
            this.Transactional = false;
            this.Name = property.Name;
            this.Editor = EditorTemplateCache.GetTemplate(property);
            // This needs _Element and Property, which is why both are assigned above.
            this.PropertyType = PropertyExtensionManager.GetPropertyType(_Element, this.Property);
            Initialize();
        }

        public IPropertyManager Manager { get; set; }

        /// <summary>
        /// Returns the property for which this SceneElement is being edited
        /// </summary>
        public DependencyProperty Property { get; private set; }
        private SceneElement _Element;

        public System.Collections.Generic.IEnumerable<SceneElement> Target
        {
            get
            {
                // A new one-element array is built on each read, so changes to it do not affect
                // this object.
                return new SceneElement[] { _Element };
            }
        }
        public PropertyType PropertyType
        {
            get { return (PropertyType)base.GetValue(PropertyTypeProperty); }
            set { base.SetValue(PropertyTypeProperty, value); }
        }
        protected override void CommitSourceValue(object value)
        {
            _Element.SetValue(Property, value);
        }

        protected override object GetSourceValue()
        {
            return _Element.GetValue(Property);
        }
    }
}
