/*
 * A mutable content log record: an optional Guid Id, a source, a type label, four optional
 * timestamps, an optional duration and three key-value collections. Setters of the scalar
 * properties other than Id raise PropertyChanged with the property's name so bound views can
 * refresh. The collections are fixed at construction and report their own changes as observable
 * collections. ContentLogComparer reads these same fields to order logs.
 */
using System;
using System.ComponentModel;

namespace Daltemex.Moxie.ContentLogging
{
    public sealed class ContentLog : IContentLog, INotifyPropertyChanged
    {
        /// <summary>
        /// Leaves Id null; ContentLogFactory assigns a fresh Guid.
        /// </summary>
        public ContentLog()
        {
        }

        #region property changed stuff

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised synchronously on the setter's thread, and only when a handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Null until assigned; the comparer sorts logs without an Id before those with one.
        /// </summary>
        private Guid? _Id = null;
        public Guid? Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value;
            }
        }

        /// <summary>
        /// Starts as an empty ContentLogSource, so Source is non-null until a caller assigns null,
        /// which the setter accepts.
        /// </summary>
        private IContentLogSource _Source = new ContentLogSource();
        public IContentLogSource Source
        {
            get
            {
                return _Source;
            }
            set
            {
                _Source = value;
                // The event fires on every assignment, even when the new value equals the old one,
                // since no equality check is made.
                OnPropertyChanged("Source");
            }
        }

        private string _LogType = string.Empty;
        public string LogType
        {
            get
            {
                return _LogType;
            }
            set
            {
                _LogType = value;
                OnPropertyChanged("LogType");
            }
        }

        private DateTime? _IncidentDateTime = null;
        public DateTime? IncidentDateTime
        {
            get
            {
                return _IncidentDateTime;
            }
            set
            {
                _IncidentDateTime = value;
                OnPropertyChanged("IncidentDateTime");
            }
        }

        private DateTime? _LoggedDateTime = null;
        public DateTime? LoggedDateTime
        {
            get
            {
                return _LoggedDateTime;
            }
            set
            {
                _LoggedDateTime = value;
                OnPropertyChanged("LoggedDateTime");
            }
        }

        private DateTime? _StartDateTime = null;
        public DateTime? StartDateTime
        {
            get
            {
                return _StartDateTime;
            }
            set
            {
                _StartDateTime = value;
                OnPropertyChanged("StartDateTime");
            }
        }

        private DateTime? _EndDateTime = null;
        public DateTime? EndDateTime
        {
            get
            {
                return _EndDateTime;
            }
            set
            {
                _EndDateTime = value;
                OnPropertyChanged("EndDateTime");
            }
        }

        private TimeSpan? _Duration = null;
        public TimeSpan? Duration
        {
            get
            {
                return _Duration;
            }
            set
            {
                _Duration = value;
                OnPropertyChanged("Duration");
            }
        }

        /// <summary>
        /// Readonly and created once, so the reference never changes. Callers add and remove
        /// entries instead of replacing the collection, and those edits raise no PropertyChanged on
        /// the log.
        /// </summary>
        private readonly ContentLogKeyValueCollection _Metadata = new ContentLogKeyValueCollection();
        public ContentLogKeyValueCollection Metadata
        {
            get
            {
                return _Metadata;
            }
        }
        /// <summary>
        /// Explicit interface implementation that returns the same instance as the public property,
        /// so changes made through either view are shared.
        /// </summary>
        IContentLogKeyValuePairCollection IContentLog.Metadata
        {
            get
            {
                return _Metadata;
            }
        }

        private readonly ContentLogKeyValueCollection _ApplicationMetadata = new ContentLogKeyValueCollection();
        public ContentLogKeyValueCollection ApplicationMetadata
        {
            get
            {
                return _ApplicationMetadata;
            }
        }
        IContentLogKeyValuePairCollection IContentLog.ApplicationMetadata
        {
            get
            {
                return _ApplicationMetadata;
            }
        }

        private readonly ContentLogKeyValueCollection _DynamicValues = new ContentLogKeyValueCollection();
        public ContentLogKeyValueCollection DynamicValues
        {
            get
            {
                return _DynamicValues;
            }
        }
        IContentLogKeyValuePairCollection IContentLog.DynamicValues
        {
            get
            {
                return _DynamicValues;
            }
        }
    }
}
