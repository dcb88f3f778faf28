/*
 * Carries the name and description of a tab before and after a rename. The properties are
 * settable, so handlers can read or change them after either constructor runs.
 */
using System;

namespace Daltemex.Controls
{
    public class MoxieTabRenameEventArgs : EventArgs
    {
        public string OldName { get; set; }
        public string OldDescription { get; set; }
        public string NewName { get; set; }
        public string NewDescription { get; set; }

        public MoxieTabRenameEventArgs() { }
        /// <summary>
        /// The arguments come in the order old name, new name, old description, new description,
        /// which is not the order the properties are declared in.
        /// </summary>
        public MoxieTabRenameEventArgs(string oldName, string newName, string oldDescription, string newDescription)
        {
            OldName = oldName;
            NewName = newName;
            OldDescription = oldDescription;
            NewDescription = newDescription;
        }
    }
}
