/*
 * Event data that names a folder; the error variant also carries an exception.
 */
using System;

namespace Daltemex.Script.Helpers
{
    public class FolderEventArgs : EventArgs
    {
        public string FolderName
        {
            get { return _FolderName; }
            private set { _FolderName = value; }
        }
        /// <summary>
        /// The constructor always overwrites this empty-string default, so passing a null
        /// folderName gives a null FolderName.
        /// </summary>
        private string _FolderName = string.Empty;

        public FolderEventArgs(string folderName)
        {
            FolderName = folderName;
        }
    }

    public class FolderCreationErrorEventArgs : FolderEventArgs
    {
        private Exception _Exception;
        public Exception Exception
        {
            get { return _Exception; }
            private set { _Exception = value; }
        }

        /// <summary>
        /// The exception is stored as given, and null is accepted.
        /// </summary>
        public FolderCreationErrorEventArgs(string folderName, Exception exception) :
            base(folderName)
        {
            Exception = exception;
        }
    }
}
