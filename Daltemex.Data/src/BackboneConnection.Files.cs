using System;

namespace Daltemex.Data
{
    public partial class BackboneConnection
    {
        /// <summary>The download progress of a file item (from 0 to 1); this library transfers no files, so it is never raised.</summary>
        public event EventHandler<ProgressChangedEventArgs> DownloadProgress;

        /// <summary>A file item's download ended; this library transfers no files, so it is never raised.</summary>
        public event EventHandler<TransmissionCompletedEventArgs> DownloadComplete;

        /// <summary>The data server's version ("8.1.0.0"); null when the server does not tell it (the stand-in does not).</summary>
        public string DataServerVersion { get; private set; }
    }
}
