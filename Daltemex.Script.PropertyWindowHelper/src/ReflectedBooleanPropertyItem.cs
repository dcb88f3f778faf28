/*
 * Binds a boolean property of a live object to the check box editor. The constructor overloads
 * only pass their arguments to the reflected base, which looks up the property, derives a display
 * name when none is given, and reads and writes the value through reflection.
 */
using System.Windows;
using System.Reflection;

namespace Daltemex.Script.PropertyWindowHelper
{
    public class ReflectedBooleanPropertyItem : ReflectedPropertyItem
    {
        public ReflectedBooleanPropertyItem(object obj, string propertyName)
            : base(obj, propertyName)
        { }

        public ReflectedBooleanPropertyItem(object obj, string propertyName, string groupName)
            : base(obj, propertyName, groupName)
        { }

        public ReflectedBooleanPropertyItem(object obj, string propertyName, string displayName, string groupName)
            : base(obj, propertyName, displayName, groupName)
        { }

        public ReflectedBooleanPropertyItem(object obj, PropertyInfo property)
            : base(obj, property)
        { }

        public ReflectedBooleanPropertyItem(object obj, PropertyInfo property, string groupName)
            : base(obj, property, groupName)
        { }

        public ReflectedBooleanPropertyItem(object obj, PropertyInfo property, string displayName, string groupName)
            : base(obj, property, displayName, groupName)
        { }

        /// <summary>
        /// The base constructor reads this getter to set the editor, before any constructor body of
        /// this class runs.
        /// </summary>
        public override DataTemplate EditorTemplate
        {
            get { return PropertyItemResources.Resources["CheckBoxTemplate"] as DataTemplate; }
        }
    }
}
