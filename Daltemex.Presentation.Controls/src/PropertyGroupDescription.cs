/*
 * Groups property-grid items: a PropertyWrapper is grouped by its own Group value, a SceneElement
 * always goes under PropertyGroup.Children, and any other item gets a null group name.
 */
using System.Globalization;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Data;
using Daltemex.Presentation.Media3D;

namespace Daltemex.Presentation.Controls
{
    public sealed class PropertyGroupDescription : GroupDescription
    {
        static PropertyGroupToStringConverter GroupStringConverter = new PropertyGroupToStringConverter();

        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            PropertyWrapper wrapper = item as PropertyWrapper;
            if (wrapper != null)
            {
                return wrapper.Group;
            }
            SceneElement element = item as SceneElement;
            if (element != null)
            {
                return PropertyGroup.Children;
            }
            // Level and culture are not used; the result depends only on the item's type.
            return null;
        }
    }
}
