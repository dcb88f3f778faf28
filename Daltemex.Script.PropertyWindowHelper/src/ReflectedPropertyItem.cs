/*
 * Wraps one property of a live object as a grouped, editable item. Constructors resolve the
 * property by name or take a PropertyInfo, and default the display name from the property name.
 * They then take the editor from the subclass template and initialize. GetSourceValue reads the
 * current value by reflection, and CommitSourceValue writes it back. Subclasses supply only the
 * editor template.
 */
using System;
using System.Reflection;
using System.Windows;

namespace Daltemex.Script.PropertyWindowHelper
{
    public abstract class ReflectedPropertyItem : GroupablePropertyItem
    {
        private object _Object;
        private PropertyInfo _Property;

        /// <summary>
        /// Represents the object associated with this property.
        /// </summary>
        public object Object { get { return _Object; } private set { _Object = value; } }
        /// <summary>
        /// Represents the property associated with this property.
        /// </summary>
        public PropertyInfo Property { get { return _Property; } private set { _Property = value; } }

        public ReflectedPropertyItem(object obj, string propertyName)
            : this(obj, propertyName, string.Empty)
        { }

        /// <summary>
        /// Looks up only public instance properties by name; the lookup calls GetType on obj, so
        /// obj must not be null.
        /// </summary>
        public ReflectedPropertyItem(object obj, string propertyName, string groupName)
            : this(obj, obj.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance), groupName)
        { }

        public ReflectedPropertyItem(object obj, string propertyName, string displayName, string groupName)
            : this(obj, obj.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance), displayName, groupName)
        { }

        public ReflectedPropertyItem(object obj, PropertyInfo property)
            : this(obj, property, string.Empty)
        { }

        /// <summary>
        /// The display name comes from the property name in sentence case, so "WordWrap" shows as
        /// "Word wrap".
        /// </summary>
        public ReflectedPropertyItem(object obj, PropertyInfo property, string groupName)
            : this(obj, property, PascalCaseWordSplitter.Split(property.Name, CaseType.Sentence), groupName)
        { }

        public ReflectedPropertyItem(object obj, PropertyInfo property, string displayName, string groupName)
            : base(groupName)
        {
            Object = obj;
            Property = property;

            this.Name = displayName;

            // Object and Property are assigned first, so they are already set when the editor is
            // taken from the subclass template and Initialize runs.
            this.Editor = this.EditorTemplate;
            Initialize();
        }


        public abstract DataTemplate EditorTemplate { get; }

        protected override void CommitSourceValue(object value)
        {
            // Null values and values the property type cannot take are dropped without error; a
            // string passed for a bool property leaves the object unchanged.
            if (value != null && Property.PropertyType.IsAssignableFrom(value.GetType()))
            {
                Property.SetValue(Object, value, null);
            }
        }

        protected override object GetSourceValue()
        {
            // Resets the edit flags and clears Value, then returns the object's current property
            // value read through reflection.
            this.IsModified = true;
            this.Transactional = true;
            this.UpdateOnCommit = true;
            this.Value = null;
            return Property.GetValue(Object, null);
        }
    }
}
