/*
 * Event data that names a folder, as FolderEventArgs does, and carries the exception raised while
 * creating it; the constructor sets both once.
 */
using System;

namespace Daltemex.Script.Decorators
{
    public class FolderCreationErrorEventArgs : FolderEventArgs
    {
        private Exception _Exception;
        public Exception Exception { get { return _Exception; } private set { _Exception = value; } }

        public FolderCreationErrorEventArgs(string folderName, Exception exception)
            : base(folderName)
        {
            Exception = exception;
        }
    }
}
