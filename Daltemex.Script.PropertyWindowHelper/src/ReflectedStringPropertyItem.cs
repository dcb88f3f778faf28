/*
 * Binds a string property of a live object to the text box editor, passing its arguments to the
 * reflected base. It has no overload taking a display name, so the name is always derived from the
 * property name.
 */
using System.Windows;
using System.Reflection;

namespace Daltemex.Script.PropertyWindowHelper
{
    public class ReflectedStringPropertyItem : ReflectedPropertyItem
    {
        public ReflectedStringPropertyItem(object obj, string propertyName)
            : base(obj, propertyName)
        { }

        public ReflectedStringPropertyItem(object obj, string propertyName, string groupName)
            : base(obj, propertyName, groupName)
        { }

        public ReflectedStringPropertyItem(object obj, PropertyInfo property)
            : base(obj, property)
        { }

        public ReflectedStringPropertyItem(object obj, PropertyInfo property, string groupName)
            : base(obj, property, groupName)
        { }

        /// <summary>
        /// If the key is missing from the shared dictionary or is not a DataTemplate, the editor is
        /// null.
        /// </summary>
        public override DataTemplate EditorTemplate
        {
            get { return PropertyItemResources.Resources["TextBoxTemplate"] as DataTemplate; }
        }
    }
}
