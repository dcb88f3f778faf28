/*
 * Wraps a data-server item that holds a script task. The base class parses the item's value text
 * into a ScriptEvent through GetItem and UpdateItem, both of which call ScriptEventProcessor.
 * Status, the deletion mark and the last-run stamps are read from and written to the item's
 * metadata on each access. A cached copy of the deletion mark is compared whenever the item
 * reports a SystemMetadata change, so IsMarkedForDeletionChanged is raised only when the mark
 * actually flips. The collection class creates one decorator per item.
 */
using System;
using System.ComponentModel;
using Daltemex.Data;
using Daltemex.Script.RunRequests;

namespace Daltemex.Script.Decorators
{
    /// <summary>
    /// A script task item of the data server with its parsed task (Item). Its engine state
    /// (Status) and its deletion mark (IsMarkedForDeletion) are kept in the item's system
    /// metadata, so the tools see them.
    /// </summary>
    public class ScriptTaskDecorator : BackboneDataItemDecoratorBase<ScriptEvent>
    {
        public const string StatusMetaDataKey = "Status";
        public const string IsMarkedForDeletionMetaDataKey = "IsMarkedForDeletion";

        /// <summary>
        /// Holds the deletion mark last seen, and is compared on each SystemMetadata change. It
        /// starts from the stored value, so the first change is judged against what was already in
        /// the metadata.
        /// </summary>
        private bool _IsMarkedForDeletion;

        public ScriptTaskDecorator(BackboneDataItem backboneDataItem) : base(backboneDataItem)
        {
            _IsMarkedForDeletion = GetMetaDataBooleanValue(IsMarkedForDeletionMetaDataKey);
            backboneDataItem.PropertyChanged += BackboneDataItem_PropertyChanged;
        }

        public event EventHandler IsMarkedForDeletionChanged;

        public ScriptEventStatus Status
        {
            get { return GetMetaDataScriptEventStatusValue(StatusMetaDataKey); }
            set
            {
                // The comparison reads the metadata through the getter. Setting the value already
                // stored writes nothing and raises no PropertyChanged.
                if (Status == value)
                {
                    return;
                }
                SetMetaDataValue(StatusMetaDataKey, value);
                OnPropertyChanged("Status");
            }
        }

        public bool IsMarkedForDeletion
        {
            get { return GetMetaDataBooleanValue(IsMarkedForDeletionMetaDataKey); }
            // This setter raises no event itself. IsMarkedForDeletionChanged comes only from
            // BackboneDataItem_PropertyChanged, when the item reports that SystemMetadata changed.
            set { SetMetaDataValue(IsMarkedForDeletionMetaDataKey, value); }
        }

        /// <summary>When the task's last run started, kept in the metadata (UTC, shown in local time).</summary>
        public DateTime? LastRunStart
        {
            get { return GetMetaDataDateTimeValue("LastRunStart"); }
            set { SetMetaDataValue("LastRunStart", value); }
        }

        public DateTime? LastRunEnd
        {
            get { return GetMetaDataDateTimeValue("LastRunEnd"); }
            set { SetMetaDataValue("LastRunEnd", value); }
        }

        public DateTime? LastRunSucceed
        {
            get { return GetMetaDataDateTimeValue("LastRunSucceed"); }
            set { SetMetaDataValue("LastRunSucceed", value); }
        }

        public DateTime? LastRunFail
        {
            get { return GetMetaDataDateTimeValue("LastRunFail"); }
            set { SetMetaDataValue("LastRunFail", value); }
        }

        public string LastRunFailErrorMessage
        {
            get { return GetMetaDataStringValue("LastRunFailErrorMessage"); }
            // A null message is stored as an empty string.
            set { SetMetaDataValue("LastRunFailErrorMessage", value ?? string.Empty); }
        }

        protected override ScriptEvent GetItem(BackboneDataItem backboneDataItem)
        {
            // The item's full path becomes the task id, and its value text is parsed as task XML.
            // An XmlException or FormatException from parsing reaches the caller.
            return ScriptEventProcessor.GetScriptTask(backboneDataItem.Pointer.FullPath, backboneDataItem.Value.ToString());
        }

        protected override void UpdateItem(ScriptEvent item, BackboneDataItem backboneDataItem)
        {
            // Refreshes the existing ScriptEvent in place. RefreshScriptTask ends with the
            // instance CopyTo, which leaves the item's TaskId as it was.
            ScriptEventProcessor.RefreshScriptTask(backboneDataItem.Value.ToString(), item);
        }

        private void BackboneDataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a SystemMetadata change can alter the deletion mark, so every other property
            // change is ignored.
            if (e.PropertyName != "SystemMetadata")
            {
                return;
            }
            var marked = IsMarkedForDeletion;
            if (marked != _IsMarkedForDeletion)
            {
                _IsMarkedForDeletion = marked;
                OnPropertyChanged("IsMarkedForDeletion");
                // The handler is copied into a local before the null check, so an unsubscription
                // between the check and the call cannot lead to a call on null.
                var handler = IsMarkedForDeletionChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }
    }

    /// <summary>The script tasks of a folder (see BackboneDataItemDecoratorCollectionBase).</summary>
    public class ScriptTaskDecoratorCollection : BackboneDataItemDecoratorCollectionBase<ScriptTaskDecorator, ScriptEvent>
    {
        protected override ScriptTaskDecorator GetNewItem(BackboneDataItem backboneDataItem)
        {
            return new ScriptTaskDecorator(backboneDataItem);
        }
    }
}
