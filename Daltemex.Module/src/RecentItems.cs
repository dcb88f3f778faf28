using Daltemex.Module.Services;

namespace Daltemex.Module
{
    /// <summary>A module's entries in the host's recently-used list, through IRecentItemsService.</summary>
    public class RecentItems
    {
        private readonly AddInBase addIn;

        public RecentItems(AddInBase addIn)
        {
            this.addIn = addIn;
        }

        /// <summary>Puts the item (its display name and path) at the top of the host's recent items.</summary>
        public void Add(string name, string path)
        {
            IRecentItemsService service = addIn.GetService<IRecentItemsService>();
            if (service != null)
            {
                service.Add(new BasicItem(addIn.ModuleNameForHost, name, path));
            }
        }

        public void Remove(string name, string path)
        {
            IRecentItemsService service = addIn.GetService<IRecentItemsService>();
            if (service != null)
            {
                service.Remove(new BasicItem(addIn.ModuleNameForHost, name, path));
            }
        }
    }
}
