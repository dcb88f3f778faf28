using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// Brings a saved player view (MoxiePlayerView XML) of an older form up to the current one before it is read: older
    /// views name their property columns by ApplicationColumnsEnum name, the current ones by its number.
    /// </summary>
    public static class PlayerViewUpgradeHelper
    {
        /// <summary>True when the view was changed.</summary>
        public static bool TryUpgrade(XElement root)
        {
            if (root == null || root.Name != "MoxiePlayerView")
            {
                return false;
            }
            var upgraded = false;
            var columns = root.Elements().Where(e => string.Equals(e.Name.LocalName, "columns", StringComparison.OrdinalIgnoreCase))
                .SelectMany(e => e.Elements().Where(c => string.Equals(c.Name.LocalName, "column", StringComparison.OrdinalIgnoreCase)));
            foreach (var column in columns)
            {
                var name = column.Attribute("name");
                int number;
                ApplicationColumnsEnum value;
                if (name == null || int.TryParse(name.Value, out number) || name.Value.Contains(":"))
                {
                    continue;
                }
                if (Enum.TryParse(name.Value, true, out value) && Enum.IsDefined(typeof(ApplicationColumnsEnum), value))
                {
                    name.Value = ((int)value).ToString(CultureInfo.InvariantCulture);
                    upgraded = true;
                }
            }
            return upgraded;
        }
    }
}
