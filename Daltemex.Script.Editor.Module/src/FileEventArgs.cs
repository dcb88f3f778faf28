/*
 * Event data that carries the FileInfo of a file about to be evaluated; the string constructor
 * builds the FileInfo from a path.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;

namespace Daltemex.Script.Editor.Module
{
    public class FileEventArgs : EventArgs
    {
        public FileInfo File { get; private set; }

        public FileEventArgs(string path) : this(new FileInfo(path)) { }
        public FileEventArgs(FileInfo file)
        {
            this.File = file;
        }
    }
}
