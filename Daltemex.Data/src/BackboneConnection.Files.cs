using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using Daltemex.Common;

namespace Daltemex.Data
{
    /// <summary>
    /// The files of file items (whose value is the Uri of the file): a local file given as an item's value is sent to
    /// the data server (UploadProgress, UploadComplete); a file item subscribed to is fetched into the local cache when
    /// its file is not on this computer (DownloadProgress, DownloadComplete). Also the file's system metadata and its
    /// thumbnail.
    /// </summary>
    public partial class BackboneConnection
    {
        private const string ThumbnailsFolderPath = "||System|Thumbnails";
        private const string ThumbnailMetadataName = "Thumbnail";
        private const int ThumbnailSize = 96;

        public event EventHandler<ProgressChangedEventArgs> UploadProgress;

        public event EventHandler<TransmissionCompletedEventArgs> UploadComplete;

        public event EventHandler<ProgressChangedEventArgs> DownloadProgress;

        public event EventHandler<TransmissionCompletedEventArgs> DownloadComplete;

        /// <summary>Raised when GenerateThumbnail made a thumbnail.</summary>
        public event EventHandler<ThumnailGenerationEventArgs> ThumbnailGenerationEvent;

        /// <summary>The data server's version ("8.1.0.0"); null when the server does not tell it (the stand-in does not).</summary>
        public string DataServerVersion { get; private set; }

        /// <summary>The folder the files fetched from this data server are kept in.</summary>
        public string FileCacheFolder
        {
            get { return Path.Combine(Path.GetTempPath(), "Daltemex", "FileCache", ServerIdentifier.Name + "_" + ServerIdentifier.Port); }
        }

        /// <summary>
        /// Writes the file's system metadata (Title, Extension, FileSize, CreationDate, LastWriteTime, and Width,
        /// Height and the resolutions of a picture) from the item's local file; publish writes them to the server now,
        /// otherwise with the item's next metadata change.
        /// </summary>
        public void UpdateFileMetadata(BackboneDataItem item, bool publish)
        {
            var file = LocalFile(item);
            if (file == null)
            {
                return;
            }
            var info = new FileInfo(file);
            var metadata = item.SystemMetadata;
            metadata.BeginUpdate();
            try
            {
                SetField(metadata, "Title", Path.GetFileNameWithoutExtension(item.Name), BackboneDataType.StringDataType);
                SetField(metadata, "Extension", info.Extension.TrimStart('.'), BackboneDataType.StringDataType);
                SetField(metadata, "FileSize", (int)Math.Min(info.Length, int.MaxValue), BackboneDataType.IntegerDataType);
                SetField(metadata, "CreationDate", info.CreationTime, BackboneDataType.DateTimeDataType);
                SetField(metadata, "LastWriteTime", info.LastWriteTime, BackboneDataType.DateTimeDataType);
                using (var image = TryLoadImage(file))
                {
                    if (image != null)
                    {
                        SetField(metadata, "Width", image.Width, BackboneDataType.IntegerDataType);
                        SetField(metadata, "Height", image.Height, BackboneDataType.IntegerDataType);
                        SetField(metadata, "HorizontalResolution", (double)image.HorizontalResolution, BackboneDataType.DoubleDataType);
                        SetField(metadata, "VerticalResolution", (double)image.VerticalResolution, BackboneDataType.DoubleDataType);
                    }
                }
                item.IsLoading = !publish;
            }
            finally
            {
                metadata.EndUpdate();
                item.IsLoading = false;
            }
        }

        /// <summary>
        /// Makes a thumbnail (a PNG of at most 96 pixels a side) of the item's picture, stores it as an item of
        /// "||System|Thumbnails" and names it in the item's "Thumbnail" metadata; null when the item's file is no
        /// picture.
        /// </summary>
        public BackboneDataItem GenerateThumbnail(BackboneDataItem item)
        {
            var file = LocalFile(item);
            string thumbnailFile;
            using (var image = file == null ? null : TryLoadImage(file))
            {
                if (image == null)
                {
                    return null;
                }
                var scale = Math.Min(1.0, (double)ThumbnailSize / Math.Max(image.Width, image.Height));
                Directory.CreateDirectory(FileCacheFolder);
                thumbnailFile = Path.Combine(FileCacheFolder, item.Guid.ToString("N") + ".png");
                using (var thumbnail = new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale))))
                {
                    thumbnail.Save(thumbnailFile, ImageFormat.Png);
                }
            }
            var folder = EnsureFullPath(ThumbnailsFolderPath);
            var name = item.Guid.ToString("N") + ".png";
            var thumbnailItem = folder.FindItem(name);
            if (thumbnailItem == null)
            {
                thumbnailItem = new BackboneDataItem(name, new Uri(thumbnailFile), BackboneDataType.BitmapImageDataType);
                AppendPublishItem(folder, thumbnailItem);
            }
            else
            {
                thumbnailItem.Value = new Uri(thumbnailFile);
            }
            SetField(item.SystemMetadata, ThumbnailMetadataName, thumbnailItem.FullPath, BackboneDataType.StringDataType);
            ThumbnailGenerationEvent?.Invoke(this, new ThumnailGenerationEventArgs(item, thumbnailItem));
            return thumbnailItem;
        }

        /// <summary>The local file of a file item; null when it has none on this computer.</summary>
        internal static string LocalFile(BackboneDataItem item)
        {
            var uri = item == null ? null : item.Value as Uri;
            return uri != null && uri.IsAbsoluteUri && uri.IsFile && File.Exists(uri.LocalPath) ? uri.LocalPath : null;
        }

        /// <summary>Sends the local file a file item names to the data server, on a worker thread.</summary>
        private void SendFile(BackboneDataItem item)
        {
            var file = item.DataType.StorageType == StorageType.File ? LocalFile(item) : null;
            if (file == null)
            {
                return;
            }
            var path = item.FullPath;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                var error = TransportError.None;
                try
                {
                    _Channel.Request("FILE", path, Convert.ToBase64String(File.ReadAllBytes(file)));
                }
                catch (IOException)
                {
                    error = TransportError.FileLocked;
                }
                catch (Exception ex) when (ex is DataServerException || ex is UnauthorizedAccessException)
                {
                    error = TransportError.Copy;
                }
                Post(() =>
                {
                    item.FileIsOnDataServer = error == TransportError.None ? "1" : "0";
                    if (error == TransportError.None)
                    {
                        UploadProgress?.Invoke(this, new ProgressChangedEventArgs(item, 1.0, null));
                    }
                    UploadComplete?.Invoke(this, new TransmissionCompletedEventArgs(item, false, error));
                });
            });
        }

        /// <summary>
        /// Fetches the file of a file item whose file is not on this computer into the file cache, on a worker thread;
        /// the item's value then names the cached file.
        /// </summary>
        internal void FetchFile(BackboneDataItem item)
        {
            if (item.DataType.StorageType != StorageType.File || LocalFile(item) != null || item.FileIsOnDataServer != "1")
            {
                return;
            }
            var path = item.FullPath;
            var file = Path.Combine(FileCacheFolder, item.Guid.ToString("N") + Path.GetExtension(item.Name));
            ThreadPool.QueueUserWorkItem(_ =>
            {
                var error = TransportError.None;
                try
                {
                    var content = Convert.FromBase64String(_Channel.Request("FILEGET", path)[0]);
                    Directory.CreateDirectory(FileCacheFolder);
                    File.WriteAllBytes(file, content);
                }
                catch (IOException)
                {
                    error = TransportError.CouldNotWriteToFile;
                }
                catch (DataServerException)
                {
                    error = TransportError.FileNotFound;
                }
                Post(() =>
                {
                    if (error == TransportError.None)
                    {
                        DownloadProgress?.Invoke(this, new ProgressChangedEventArgs(item, 1.0, null));
                        item.SetValueFromStore(new Uri(file).ToString());
                    }
                    DownloadComplete?.Invoke(this, new TransmissionCompletedEventArgs(item, false, error));
                });
            });
        }

        private static void SetField(MetaDataDictionary metadata, string name, object value, BackboneDataType type)
        {
            MetaDataField field;
            if (metadata.TryGetValue(name, out field))
            {
                field.Value = value;
            }
            else
            {
                metadata.Add(name, new MetaDataField(name, value, type));
            }
        }

        private static Image TryLoadImage(string file)
        {
            try
            {
                using (var stream = File.OpenRead(file))
                {
                    return new Bitmap(Image.FromStream(stream));
                }
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
