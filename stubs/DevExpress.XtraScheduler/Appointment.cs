// Stand-in for the DevExpress scheduler's appointments (DevExpress.XtraScheduler.Appointment, its type,
// custom fields, labels and statuses) as part 058 uses them. A pattern carries a recurrence rule and
// makes occurrences; an occurrence that is changed or deleted becomes an exception kept by its pattern.
// Written from that caller.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace DevExpress.XtraScheduler
{
    public enum AppointmentType
    {
        Normal,
        Pattern,
        Occurrence,
        ChangedOccurrence,
        DeletedOccurrence
    }

    public class Appointment
    {
        private DateTime _start;
        private DateTime _end;
        private bool _allDay;
        private string _subject = string.Empty;
        private string _location = string.Empty;
        private string _description = string.Empty;
        private int _labelId;
        private int _statusId;
        internal AppointmentStorage Storage;

        /// <summary>The appointment this one is an editing copy of, if any.</summary>
        internal Appointment CopySource;
        internal readonly List<Appointment> Exceptions = new List<Appointment>();

        internal Appointment(AppointmentType type)
        {
            Type = type;
            RecurrenceIndex = -1;
            CustomFields = new CustomFieldCollection(this);
            if (type == AppointmentType.Pattern)
                RecurrenceInfo = new RecurrenceInfo();
        }

        public AppointmentType Type { get; internal set; }

        /// <summary>Moving the start keeps the duration.</summary>
        public DateTime Start
        {
            get { return _start; }
            set
            {
                if (_start == value)
                    return;
                TimeSpan duration = _end - _start;
                Change(() => { _start = value; _end = value + duration; });
            }
        }

        public DateTime End
        {
            get { return _end; }
            set { if (_end != (value < _start ? _start : value)) Change(() => _end = value < _start ? _start : value); }
        }

        public TimeSpan Duration
        {
            get { return _end - _start; }
            set { End = _start + value; }
        }

        public bool AllDay
        {
            get { return _allDay; }
            set { if (_allDay != value) Change(() => _allDay = value); }
        }

        public string Subject
        {
            get { return _subject; }
            set { if (_subject != (value ?? string.Empty)) Change(() => _subject = value ?? string.Empty); }
        }

        public string Location
        {
            get { return _location; }
            set { if (_location != (value ?? string.Empty)) Change(() => _location = value ?? string.Empty); }
        }

        public string Description
        {
            get { return _description; }
            set { if (_description != (value ?? string.Empty)) Change(() => _description = value ?? string.Empty); }
        }

        public int LabelId
        {
            get { return _labelId; }
            set { if (_labelId != value) Change(() => _labelId = value); }
        }

        public int StatusId
        {
            get { return _statusId; }
            set { if (_statusId != value) Change(() => _statusId = value); }
        }

        public CustomFieldCollection CustomFields { get; private set; }

        /// <summary>The rule of a pattern; an occurrence or exception reads its pattern's.</summary>
        public RecurrenceInfo RecurrenceInfo
        {
            get { return RecurrencePattern != null ? RecurrencePattern.RecurrenceInfo : _recurrenceInfo; }
            internal set { _recurrenceInfo = value; }
        }

        private RecurrenceInfo _recurrenceInfo;

        /// <summary>The pattern an occurrence or exception belongs to; null for others.</summary>
        public Appointment RecurrencePattern { get; internal set; }

        /// <summary>The occurrence's place in its series; -1 for others.</summary>
        public int RecurrenceIndex { get; internal set; }

        public bool IsRecurring
        {
            get { return Type != AppointmentType.Normal; }
        }

        public bool IsException
        {
            get { return Type == AppointmentType.ChangedOccurrence || Type == AppointmentType.DeletedOccurrence; }
        }

        public bool HasExceptions
        {
            get { return Exceptions.Count > 0; }
        }

        /// <summary>Makes the occurrence of a pattern at <paramref name="recurrenceIndex"/> a changed or
        /// deleted exception, and returns it.</summary>
        public Appointment CreateException(AppointmentType type, int recurrenceIndex)
        {
            Appointment exception = Exceptions.Find(x => x.RecurrenceIndex == recurrenceIndex);
            if (exception == null)
            {
                int index = 0;
                foreach (DateTime start in RecurrenceInfo.OccurrenceStarts())
                {
                    if (index++ == recurrenceIndex)
                    {
                        exception = CreateOccurrence(recurrenceIndex, start);
                        break;
                    }
                }
                if (exception == null)
                    return null;
                Exceptions.Add(exception);
            }
            exception.Type = type;
            NotifyChanged();
            return exception;
        }

        /// <summary>Turns every exception of a pattern back into a plain occurrence.</summary>
        public void DeleteExceptions()
        {
            Exceptions.Clear();
            NotifyChanged();
        }

        /// <summary>Removes the appointment from its storage; an occurrence becomes a deleted exception of its series.</summary>
        public void Delete()
        {
            if (RecurrencePattern != null)
            {
                if (Type != AppointmentType.ChangedOccurrence && Type != AppointmentType.DeletedOccurrence)
                    RecurrencePattern.Exceptions.Add(this);
                Type = AppointmentType.DeletedOccurrence;
                RecurrencePattern.NotifyChanged();
            }
            else if (Storage != null)
                Storage.Items.Remove(this);
        }

        /// <summary>Turns an exception back into a plain occurrence of its series.</summary>
        public void RestoreOccurrence()
        {
            if (!IsException || RecurrencePattern == null)
                return;
            RecurrencePattern.Exceptions.Remove(this);
            Type = AppointmentType.Occurrence;
            RecurrencePattern.NotifyChanged();
        }

        /// <summary>The occurrences (changed ones as changed, deleted ones left out) that start before
        /// <paramref name="end"/> and end after <paramref name="start"/>.</summary>
        internal IEnumerable<Appointment> GetOccurrences(DateTime start, DateTime end)
        {
            if (Type != AppointmentType.Pattern)
            {
                if (_start < end && (_end > start || (_end == _start && _start >= start)))
                    yield return this;
                yield break;
            }
            int index = 0;
            foreach (DateTime occurrenceStart in RecurrenceInfo.OccurrenceStarts())
            {
                if (occurrenceStart >= end)
                    yield break;
                int current = index++;
                Appointment exception = Exceptions.Find(x => x.RecurrenceIndex == current);
                Appointment occurrence = exception ?? CreateOccurrence(current, occurrenceStart);
                if (occurrence.Type != AppointmentType.DeletedOccurrence && occurrence._start < end && occurrence._end > start)
                    yield return occurrence;
            }
        }

        internal Appointment CreateOccurrence(int index, DateTime start)
        {
            Appointment occurrence = new Appointment(AppointmentType.Occurrence) { RecurrencePattern = this, RecurrenceIndex = index };
            occurrence.CopyFieldsFrom(this);
            occurrence._start = start;
            occurrence._end = start + Duration;
            return occurrence;
        }

        internal void CopyFieldsFrom(Appointment source)
        {
            _start = source._start;
            _end = source._end;
            _allDay = source._allDay;
            _subject = source._subject;
            _location = source._location;
            _description = source._description;
            _labelId = source._labelId;
            _statusId = source._statusId;
            CustomFields.CopyFrom(source.CustomFields);
        }

        /// <summary>Applies a change (setters call it only when the value differs, as a changed value is reported and
        /// the report's handlers may set values again); a change to an occurrence makes it an exception of its series.</summary>
        private void Change(Action change)
        {
            change();
            if (Type == AppointmentType.Occurrence && RecurrencePattern != null)
            {
                Type = AppointmentType.ChangedOccurrence;
                RecurrencePattern.Exceptions.Add(this);
            }
            NotifyChanged();
        }

        internal void NotifyChanged()
        {
            Appointment owner = RecurrencePattern ?? this;
            if (owner.Storage != null)
                owner.Storage.OnChanged(owner);
        }
    }

    /// <summary>The appointment's own fields, by name (those mapped by the storage are written to its XML).</summary>
    public class CustomFieldCollection
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly Appointment _owner;

        internal CustomFieldCollection(Appointment owner)
        {
            _owner = owner;
        }

        /// <summary>The field's value; null when it was never set.</summary>
        public object this[string name]
        {
            get
            {
                object value;
                return _values.TryGetValue(name, out value) ? value : null;
            }
            set
            {
                object old;
                if (_values.TryGetValue(name, out old) && Equals(old, value))
                    return;
                _values[name] = value;
                _owner.NotifyChanged();
            }
        }

        internal IEnumerable<KeyValuePair<string, object>> Values
        {
            get { return _values; }
        }

        internal void CopyFrom(CustomFieldCollection source)
        {
            _values.Clear();
            foreach (KeyValuePair<string, object> pair in source._values)
                _values[pair.Key] = pair.Value;
        }

        internal void Set(string name, object value)
        {
            _values[name] = value;
        }
    }

    public class AppointmentLabel
    {
        public AppointmentLabel(Color color, string displayName, string menuCaption)
        {
            Color = color;
            DisplayName = displayName;
            MenuCaption = menuCaption;
        }

        public Color Color { get; private set; }

        public string DisplayName { get; private set; }

        public string MenuCaption { get; private set; }
    }

    public class AppointmentLabelCollection : Collection<AppointmentLabel>
    {
    }

    public enum AppointmentStatusType
    {
        Free,
        Tentative,
        Busy,
        OutOfOffice
    }

    public class AppointmentStatus
    {
        public AppointmentStatus(AppointmentStatusType type, Color color, string displayName)
        {
            Type = type;
            Color = color;
            DisplayName = displayName;
        }

        public AppointmentStatusType Type { get; private set; }

        public Color Color { get; private set; }

        public string DisplayName { get; private set; }
    }

    public class AppointmentStatusCollection : Collection<AppointmentStatus>
    {
    }

    public enum FieldValueType
    {
        String,
        Integer
    }

    /// <summary>A custom field that the storage keeps: its name on the appointment, its name in the data and its type.</summary>
    public class AppointmentCustomFieldMapping
    {
        public AppointmentCustomFieldMapping(string name, string member, FieldValueType valueType)
        {
            Name = name;
            Member = member;
            ValueType = valueType;
        }

        public string Name { get; private set; }

        public string Member { get; private set; }

        public FieldValueType ValueType { get; private set; }
    }

    public class AppointmentCustomFieldMappingCollection : Collection<AppointmentCustomFieldMapping>
    {
    }
}
