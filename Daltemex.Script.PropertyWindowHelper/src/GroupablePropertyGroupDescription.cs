/*
 * Supplies the grouping key for a collection view: groupable property items group by their Group
 * string, while null or any other item falls into the empty-string group.
 */
using System.Globalization;
using System.ComponentModel;

namespace Daltemex.Script.PropertyWindowHelper
{
    public class GroupablePropertyGroupDescription : GroupDescription
    {
        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            if (item is GroupablePropertyItem)
            {
                return (item as GroupablePropertyItem).Group;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
