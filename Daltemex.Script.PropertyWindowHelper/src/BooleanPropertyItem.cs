/*
 * Presents a fixed boolean value as a grouped property item edited with the shared check box
 * template; committing an edit does nothing, since the value belongs to no object.
 */
using System.Windows;

namespace Daltemex.Script.PropertyWindowHelper
{
    public class BooleanPropertyItem : ValuePropertyItem
    {
        #region constructors

        public BooleanPropertyItem(string name, bool initialValue, string groupName)
            : base(name, initialValue, groupName)
        { }

        #endregion

        #region public properties

        public override DataTemplate EditorTemplate
        {
            get { return PropertyItemResources.Resources["CheckBoxTemplate"] as DataTemplate; }
        }

        #endregion
    }
}
