/*
 * An observable list of Locators that can also be searched by path, using ordinal string equality
 * rather than the culture-sensitive comparison of Locator.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Daltemex.Script.Common
{
    public class LocatorCollection : ObservableCollection<Locator>
    {
        public bool Contains(string path)
        {
            return this.FirstOrDefault(item => item.Path == path) != null;
        }
    }
}
