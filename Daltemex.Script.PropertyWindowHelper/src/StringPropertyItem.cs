/*
 * Presents a fixed string value as a grouped item edited in the text box template; the value comes
 * from the constructor, and committing an edit writes nowhere.
 */
using System.Windows;

namespace Daltemex.Script.PropertyWindowHelper
{
    public class StringPropertyItem : ValuePropertyItem
    {
        #region constructors

        public StringPropertyItem(string name, string initialValue, string groupName)
            : base(name, initialValue, groupName)
        { }

        #endregion

        #region public properties

        public override DataTemplate EditorTemplate
        {
            get { return PropertyItemResources.Resources["TextBoxTemplate"] as DataTemplate; }
        }

        #endregion
    }
}
