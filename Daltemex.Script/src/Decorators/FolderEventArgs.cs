/*
 * Event data carrying a folder name; the constructor assigns whatever is passed, null included,
 * over the empty-string default.
 */
using System;

namespace Daltemex.Script.Decorators
{
    public class FolderEventArgs : EventArgs
    {
        private string _FolderName = string.Empty;
        public string FolderName { get { return _FolderName; } private set { _FolderName = value; } }

        public FolderEventArgs(string folderName)
        {
            FolderName = folderName;
        }
    }
}
