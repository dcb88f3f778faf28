/*
 * Holds a folder for a collection of item wrappers and subscribes to two change notifications: the
 * folder's ChildrenChanged event and the CollectionChanged event of its Children collection.
 * Assigning Folder raises PropertyChanged and FolderChanged.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using Daltemex.Data;

namespace Daltemex.Script.Helpers
{
    public class ItemCollectionWrapper<TItemWrapper> : INotifyPropertyChanged where TItemWrapper : ItemWrapper
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event EventHandler FolderChanged;
        protected void OnFolderChanged()
        {
            if (FolderChanged != null)
            {
                FolderChanged(this, new EventArgs());
            }
        }

        public BackboneDataFolder Folder
        {
            get
            {
                return _Folder;
            }
            // Assigned only by the constructor, before any handler can be attached, so these
            // notifications reach nobody there.
            private set
            {
                _Folder = value;
                OnPropertyChanged("Folder");
                OnFolderChanged();
            }
        }
        private BackboneDataFolder _Folder;

        /// <summary>
        /// A null folder throws ArgumentNullException with no parameter name. A Children object
        /// that does not implement INotifyCollectionChanged makes the cast throw. Both
        /// subscriptions keep this wrapper referenced from the folder.
        /// </summary>
        public ItemCollectionWrapper(BackboneDataFolder folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException();
            }

            Folder = folder;
            Folder.ChildrenChanged += Folder_ChildrenChanged;
            ((INotifyCollectionChanged)Folder.Children).CollectionChanged += ItemCollectionWrapper_CollectionChanged;
        }

        private void Folder_ChildrenChanged(object sender, EventArgs e)
        {
            
        }

        private void ItemCollectionWrapper_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            
        }
    }
}
