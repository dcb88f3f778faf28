using Daltemex.QuickLink.Configuration.Helpers;
using System.Linq.Expressions;

namespace Daltemex.QuickLink.Configuration.Models
{
    /// <summary>
    /// Model to store data of Media Folder section.
    /// </summary>
    public class MediaFolderModel : NotificationObject
    {
        #region Private Fields
        /// <summary>
        /// Values are stored as given; nothing here checks that the paths exist.
        /// </summary>
        string _libraryLocation;
        string _syncLocation;
        #endregion

        /// <summary>
        /// File path of Quicklink Media Library folder.
        /// </summary>
        public string LibraryLocation
        {
            get { return _libraryLocation; }
            set 
            { 
                if(_libraryLocation != value)
                {
                    _libraryLocation = value;
                    RaisePropertyChanged(() => LibraryLocation);
                }
            }
        }
        
        /// <summary>
        /// File path of Quicklink Media Sync folder.
        /// </summary>
        public string SyncLocation
        {
            get { return _syncLocation; }
            set 
            {
                if (_syncLocation != value)
                {
                    _syncLocation = value;
                    RaisePropertyChanged(() => SyncLocation);
                }
            }
        }

        /// <summary>
        /// Plain properties with no change notification, so the UI is not updated when they are
        /// set.
        /// </summary>
        public string PreviousLibraryLocation { get; set; }
        public string PreviousSyncLocation { get; set; }
    }
}
