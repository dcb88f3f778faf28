/*
 * Event data that carries the DirectoryInfo about to be scanned; the string constructor wraps a
 * path in a DirectoryInfo.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;

namespace Daltemex.Script.Editor.Module
{
    public class DirectoryEventArgs : EventArgs
    {
        public DirectoryInfo Directory { get; private set; }

        public DirectoryEventArgs(string path) : this(new DirectoryInfo(path)) { }
        public DirectoryEventArgs(DirectoryInfo directory)
        {
            this.Directory = directory;
        }
    }
}
