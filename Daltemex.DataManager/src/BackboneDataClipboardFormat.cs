/*
 * Packages a selection of data folders and items as a serializable list of pointer records, plus a
 * copy-or-cut mode, for placing on the clipboard. The seeding constructor turns each folder or
 * item into a record holding its path, name, Guid and pointer type. GetObjectData writes the
 * records under numbered keys along with a count. The serialization constructor reads that count
 * back and fetches the same numbered keys, so both sides must keep their key names in step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Daltemex.Data;

namespace Daltemex.DataManager
{
    [Serializable]
    public class BackboneDataClipboardFormat : ISerializable
    {
        public enum SelectionMode
        {
            Copy,
            Cut
        }

        /// <summary>
        /// Flat copy of a data pointer's identifying fields. It writes each field under a fixed
        /// name, and its constructor reads those same names back, so renaming a key on one side
        /// breaks round-tripping.
        /// </summary>
        [Serializable]
        public struct ClipboardFormattedPointer : ISerializable
        {
            public String FullPath;
            public String Name;
            public Guid Guid;
            public PointerType Type;

            public ClipboardFormattedPointer(SerializationInfo info, StreamingContext context)
            {
                this.FullPath = info.GetString("FullPath");
                this.Name = info.GetString("Name");
                this.Guid = (Guid)info.GetValue("Guid", typeof(Guid));
                this.Type = (PointerType)info.GetInt32("PointerType");
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("FullPath", FullPath);
                info.AddValue("Name", Name);
                info.AddValue("Guid", Guid);
                info.AddValue("PointerType", Type);
            }
        }

        private List<ClipboardFormattedPointer> _PointerList;
        public SelectionMode Mode;

        public List<ClipboardFormattedPointer> PointerList
        {
            get { return _PointerList; }
            // The setter appends each element of the given list to the existing list instead of
            // replacing it, so assigning twice accumulates records.
            set
            {
                foreach (ClipboardFormattedPointer p in value)
                {
                    _PointerList.Add(p);
                }
            }
        }

        #region Constructor(s)

        public BackboneDataClipboardFormat()
        {
            _PointerList = new List<ClipboardFormattedPointer>();
        }

        // Used for Copy/Cut
        public BackboneDataClipboardFormat(List<ISupportsMetadata> seedList)
        {
            // A null seed returns before the list is created, which leaves PointerList null;
            // ToString checks for this. Mode is never set here, so it keeps its default value,
            // Copy.
            if (seedList == null) { return; }
            _PointerList = new List<ClipboardFormattedPointer>(seedList.Count);
            BackboneDataPointer ptr = null;
            // A single struct is reused for every record, but Add stores a copy of it because it
            // is a value type, so later overwrites do not change records already added. Entries
            // that are neither a folder nor an item are skipped.
            ClipboardFormattedPointer cfp;
            foreach (ISupportsMetadata bd in seedList)
            {
                if (bd is BackboneDataFolder)
                {
                    ptr = (bd as BackboneDataFolder).Pointer;
                    cfp.FullPath = ptr.FullPath;
                    cfp.Name = ptr.Name;
                    cfp.Type = ptr.Type;
                    cfp.Guid = ptr.Guid;
                    _PointerList.Add(cfp);
                }
                if (bd is BackboneDataItem)
                {
                    ptr = (bd as BackboneDataItem).Pointer;
                    cfp.FullPath = ptr.FullPath;
                    cfp.Name = ptr.Name;
                    cfp.Type = ptr.Type;
                    cfp.Guid = ptr.Guid;
                    _PointerList.Add(cfp);
                }
            }
        }

        #endregion

        #region ToString Override(s)

        /// <summary>
        /// Serializes the current BackboneDataClipboardFormat object for text representation.
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            if (_PointerList != null)
            {
                foreach (ClipboardFormattedPointer p in _PointerList)
                {
                    sb.Append(p.ToString());
                }

                // When the list is null or produces no text, the method falls back to the base
                // object text.
                if (sb.Length > 0)
                {
                    return sb.ToString();
                }
            }

            return base.ToString();
        }

        #endregion

        #region ISerializable Members

        public BackboneDataClipboardFormat(SerializationInfo info, StreamingContext context)
        {
            int pcount = 0;
            _PointerList = new List<ClipboardFormattedPointer>();
            Mode = (SelectionMode)info.GetInt32("Mode");
            pcount = info.GetInt32("PointerListCount");
            // Reads exactly PointerListCount records, named Pointer0, Pointer1 and so on; for
            // example, a count of 3 fetches Pointer0 to Pointer2.
            for (int i = 0; i < pcount; i++)
            {
                ClipboardFormattedPointer p = (ClipboardFormattedPointer)info.GetValue("Pointer" + i.ToString(), typeof(ClipboardFormattedPointer));
                _PointerList.Add(p);
            }
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            int i = 0;
            foreach (ClipboardFormattedPointer p in _PointerList)
            {
                info.AddValue("Pointer" + i.ToString(), p);
                i++;
            }
            info.AddValue("PointerListCount", _PointerList.Count);
            info.AddValue("Mode", Mode);
        }

        #endregion
    }
}
