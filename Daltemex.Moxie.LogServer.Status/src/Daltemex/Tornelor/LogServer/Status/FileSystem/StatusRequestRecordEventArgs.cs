/*
 * Event data pairing a batch of status request records with the file they came from; the
 * constructor rejects a null array and a null, empty or whitespace file name.
 */
using System;
using Daltemex.Moxie.ContentLogging.Status.Request;

namespace Daltemex.Moxie.LogServer.Status.FileSystem
{
    public class StatusRequestRecordEventArgs : EventArgs
    {
        public StatusRequestRecord[] Records { get; private set; }
        public string File { get; private set; }

        public StatusRequestRecordEventArgs(StatusRequestRecord[] records, string file)
        {
            // An empty array is accepted; only null is rejected.
            if (records == null)
                throw new ArgumentNullException("records");

            if (file == null)
                throw new ArgumentNullException("file");
            if (string.IsNullOrWhiteSpace(file))
                throw new ArgumentException("Empty or whitespace.", "file");

            Records = records;
            File = file;
        }
    }
}
