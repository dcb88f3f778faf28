using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Daltemex.Sync.Manager.Shared
{
    /// <summary>Raises PropertyChanged for the task definition's parts, which the task dialog binds to.</summary>
    public abstract class NotifyingObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>A folder of the file system, a local path or a UNC path on the Sync Service's machine.</summary>
    public class FileSystemFolder : NotifyingObject
    {
        private string _Path = string.Empty;

        public string Path
        {
            get { return _Path; }
            set { Set(ref _Path, value); }
        }
    }

    /// <summary>A folder of the data server ("||Data|...").</summary>
    public class SourceDataServer : NotifyingObject
    {
        private string _Path = string.Empty;

        public string Path
        {
            get { return _Path; }
            set { Set(ref _Path, value); }
        }
    }

    /// <summary>A gallery of an Ink cloud site: the site, the key of its API, the gallery and the state of the last listing.</summary>
    public class InkGalleryInfo : NotifyingObject
    {
        private string _Url = string.Empty;
        private string _ApiKey = string.Empty;
        private string _GalleryName = string.Empty;
        private Guid _GalleryGuid;
        private string _GalleryDescription = string.Empty;
        private string _InkStatus = string.Empty;
        private string _SyncId = string.Empty;

        public string Url { get { return _Url; } set { Set(ref _Url, value); } }

        public string ApiKey { get { return _ApiKey; } set { Set(ref _ApiKey, value); } }

        public string GalleryName { get { return _GalleryName; } set { Set(ref _GalleryName, value); } }

        public Guid GalleryGuid { get { return _GalleryGuid; } set { Set(ref _GalleryGuid, value); } }

        public string GalleryDescription { get { return _GalleryDescription; } set { Set(ref _GalleryDescription, value); } }

        /// <summary>The state of the last connection to the site (not saved with the task).</summary>
        public string InkStatus { get { return _InkStatus; } set { Set(ref _InkStatus, value); } }

        /// <summary>The name of the data item the task is kept in, which the Sync Service knows the task by.</summary>
        public string SyncId { get { return _SyncId; } set { Set(ref _SyncId, value); } }
    }

    /// <summary>A folder of an Ink cloud site: the site, the key of its API, the folder and the state of the last listing.</summary>
    public class InkFolderInfo : NotifyingObject
    {
        private string _Url = string.Empty;
        private string _ApiKey = string.Empty;
        private string _FolderName = string.Empty;
        private Guid _FolderGuid;
        private bool _IncludeSubfolders;
        private string _Path = string.Empty;
        private string _InkStatus = string.Empty;
        private string _SyncId = string.Empty;

        public string Url { get { return _Url; } set { Set(ref _Url, value); } }

        public string ApiKey { get { return _ApiKey; } set { Set(ref _ApiKey, value); } }

        public string FolderName { get { return _FolderName; } set { Set(ref _FolderName, value); } }

        public Guid FolderGuid { get { return _FolderGuid; } set { Set(ref _FolderGuid, value); } }

        public bool IncludeSubfolders { get { return _IncludeSubfolders; } set { Set(ref _IncludeSubfolders, value); } }

        /// <summary>The folder's path below the site's root folder ("Photos\2019").</summary>
        public string Path { get { return _Path; } set { Set(ref _Path, value); } }

        /// <summary>The state of the last connection to the site (not saved with the task).</summary>
        public string InkStatus { get { return _InkStatus; } set { Set(ref _InkStatus, value); } }

        /// <summary>The name of the data item the task is kept in, which the Sync Service knows the task by.</summary>
        public string SyncId { get { return _SyncId; } set { Set(ref _SyncId, value); } }
    }
}
