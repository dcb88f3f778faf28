using System.Linq;

namespace Daltemex.Data
{
    public abstract partial class BackboneData
    {
        /// <summary>
        /// Tells the watchers of the data that it was taken out of the tree (PropertyChanged "IsDeleted"), and, for a
        /// folder, the watchers of everything below it.
        /// </summary>
        internal void OnDeleted()
        {
            OnPropertyChanged("IsDeleted");
            var folder = this as BackboneDataFolder;
            if (folder != null)
            {
                foreach (var child in folder.Children.ToList())
                {
                    child.OnDeleted();
                }
                foreach (var item in folder.Items.ToList())
                {
                    item.OnDeleted();
                }
            }
        }
    }
}
