/*
 * Marks a property that FolderWrapper fills with the child folder of this name, found or created.
 */
using System;

namespace Daltemex.Script.Helpers
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ChildFolderAttribute : Attribute
    {
        public string FolderName { get; private set; }

        public ChildFolderAttribute(string folderName)
        {
            FolderName = folderName;
        }
    }
}
