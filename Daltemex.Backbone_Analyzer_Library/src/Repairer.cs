using System;
using System.Collections.Generic;

namespace Daltemex.Backbone_Analyzer_Library
{
    /// <summary>
    /// Repairs the faults the analyser found, in the records read through the connection and in
    /// the database: records whose folder or parent is gone are deleted (their own items and
    /// children are then found in the next analysis), and the id lists of folders are made to
    /// name exactly their items and children.
    /// </summary>
    public class Repairer
    {
        private readonly IBackboneSqlConnection _Connection;
        private readonly List<Error> _FixedErrors = new List<Error>();

        public Repairer(IBackboneSqlConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            _Connection = connection;
        }

        /// <summary>Every fault repaired (or, when simulating, that would be) so far.</summary>
        public List<Error> FixedErrors
        {
            get { return _FixedErrors; }
        }

        /// <summary>
        /// Repairs the errors in one transaction; with simulate only lists them as fixed and
        /// writes nothing. True when a fault was repaired, so the caller analyses again.
        /// </summary>
        public bool Repair(Error[] errors, bool simulate)
        {
            if (errors == null || errors.Length == 0)
            {
                return false;
            }
            if (simulate)
            {
                _FixedErrors.AddRange(errors);
                return false;
            }
            using (_Connection.BeginUpdate())
            {
                foreach (var error in errors)
                {
                    Fix(error);
                    _FixedErrors.Add(error);
                }
            }
            return true;
        }

        private void Fix(Error error)
        {
            switch (error.Code)
            {
                case ErrorCode.ItemFolderMissing:
                    _Connection.DeleteRecord(error.Item);
                    break;
                case ErrorCode.FolderParentMissing:
                    _Connection.DeleteRecord(error.Folder);
                    break;
                case ErrorCode.ItemNotInValueList:
                    error.Folder.ValueList = IdList.Add(error.Folder.ValueList, error.Item.Id);
                    _Connection.UpdateRecord(error.Folder);
                    break;
                case ErrorCode.ValueListEntryInvalid:
                    error.Folder.ValueList = IdList.Remove(error.Folder.ValueList, error.Entry);
                    _Connection.UpdateRecord(error.Folder);
                    break;
                case ErrorCode.FolderNotInChildList:
                    var parent = _Connection.Folders.Find(f => f.Id == error.Folder.Parent);
                    parent.ChildList = IdList.Add(parent.ChildList, error.Folder.Id);
                    _Connection.UpdateRecord(parent);
                    break;
                case ErrorCode.ChildListEntryInvalid:
                    error.Folder.ChildList = IdList.Remove(error.Folder.ChildList, error.Entry);
                    _Connection.UpdateRecord(error.Folder);
                    break;
            }
        }
    }
}
