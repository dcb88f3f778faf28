/*
 * Holds a list of sync tasks as XML strings together with a copy-or-cut mode, and serializes them
 * through custom ISerializable code. The seeding constructor converts each task item to XML.
 * GetObjectData writes every string under an indexed key, followed by the count and the mode. The
 * serialization constructor reads the count back and fetches those keys in the same order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Daltemex.Sync.Manager.Shared;

namespace Daltemex.SyncManager
{
    [SerializableAttribute()]
    public class SyncTaskClipboardFormat : ISerializable
    {
        public enum SelectionMode
        {
            Copy,
            Cut
        }

        List<string> _SyncTaskList = new List<string>();
        /// <summary>
        /// The setter appends each string of the given list to the current one instead of replacing
        /// it, so assigning twice accumulates both lists, and a null value throws.
        /// </summary>
        public List<string> SyncTaskList
        {
            get
            {
                return _SyncTaskList;
            }
            set
            {
                foreach (string m in value)
                {
                    _SyncTaskList.Add(m);
                }
            }
        }
        public SelectionMode Mode;

        public SyncTaskClipboardFormat()
        {
        }

        public SyncTaskClipboardFormat(List<SyncTaskItem> seedList)
        {
            // A null seed list keeps the field's empty default list, so serialization then writes
            // a count of zero.
            if (seedList == null)
                return;

            _SyncTaskList = new List<string>(seedList.Count);
            foreach (SyncTaskItem sti in seedList)
            {
                _SyncTaskList.Add(sti.GenerateXml(sti));
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (_SyncTaskList != null)
            {
                foreach (string sti in _SyncTaskList)
                {
                    sb.Append(sti.ToString());
                }
                if (sb.Length > 0)
                    return sb.ToString();
            }
            // Reached when the list holds no strings or only empty ones, giving the default
            // type-name text.
            return base.ToString();
        }

        #region ISerializable Members
        public SyncTaskClipboardFormat(SerializationInfo info, StreamingContext context)
        {
            int taskCount = 0;
            _SyncTaskList = new List<string>();

            Mode = (SelectionMode)info.GetInt32("Mode");
            taskCount = info.GetInt32("TaskListCount");

            // The stored count bounds the keys read; for example, a count of 2 fetches SyncTask0
            // and then SyncTask1.
            for (int i = 0; i < taskCount; i++)
            {
                string xml = (string)info.GetValue("SyncTask" + i.ToString(), typeof(string));
                _SyncTaskList.Add(xml);
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            int i = 0;

            foreach (string sti in _SyncTaskList)
            {
                info.AddValue("SyncTask" + i.ToString(), sti);
                i++;
            }
            info.AddValue("TaskListCount", _SyncTaskList.Count);
            info.AddValue("Mode", Mode);
        }
        #endregion
    }
}
