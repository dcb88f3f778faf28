namespace Daltemex.Moxie.ContentLogging.Communications.Common
{
    using System;
    using System.Threading;

    /// <summary>
    /// Client-side operations against the log server; the stream overloads send data that is not
    /// read from a local file.
    /// </summary>
    public interface ICommunicationLoggerClient : IDisposable
    {
        /// <summary>
        /// Push a container file up to the log server.
        /// </summary>
        void UploadContainer(string filePath);
        /// <summary>
        /// Push a container file up to the log server.
        /// </summary>
        void UploadContainer(string filePath, CancellationToken ct);

        /// <summary>
        /// Push a container file up to the log server.
        /// </summary>
        void UploadContainer(string fileName, System.IO.Stream sourceStream);

        /// <summary>
        /// Push a container file up to the log server.
        /// </summary>
        void UploadContainer(string fileName, System.IO.Stream sourceStream, CancellationToken ct);


        /// <summary>
        /// Get the current status for this client.
        /// </summary>
        void GetStatus(out string filePath);

        /// <summary>
        /// Delete the status request information on the server.
        /// </summary>
        void DeleteStatus();

        /// <summary>
        /// Upload a status request file to the server.
        /// </summary>
        void UploadStatusRequest(string filePath);

        /// <summary>
        /// Upload a status request file to the server.
        /// </summary>
        void UploadStatusRequest(string filePath, CancellationToken ct);

        /// <summary>
        /// Upload a status request file to the server.
        /// </summary>
        void UploadStatusRequest(string fileName, System.IO.Stream sourceStream);

        /// <summary>
        /// Upload a status request file to the server.
        /// </summary>
        void UploadStatusRequest(string fileName, System.IO.Stream sourceStream, CancellationToken ct);
    }
}
