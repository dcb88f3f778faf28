// Stand-in for the DevExpress scheduler's storage (DevExpress.XtraScheduler.SchedulerStorage,
// AppointmentStorage, the appointment collections, time intervals and the conflicts calculator) as part
// 058 uses it: appointments with their labels, statuses and mapped custom fields, their occurrences in a
// time span, overlaps between them, and their XML (an "Items" element of "Appointment" elements).
// Written from that caller.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DevExpress.XtraScheduler
{
    /// <summary>
    /// Keeps scheduler appointments in a storage whose collection reports each insert, removal and
    /// cleared item, one appointment per event, through AppointmentStorage to the SchedulerStorage
    /// events. Queries expand every stored appointment into its occurrences within a TimeInterval,
    /// and the conflicts calculator compares those occurrences with the appointment's own, skipping
    /// anything of the same series. The XML writer and reader translate custom fields between their
    /// mapped names and the member names kept in CustomField elements, and nest a pattern's
    /// exceptions inside it. A TimeInterval whose end comes before its start is clamped to zero
    /// length.
    /// </summary>
    public class TimeInterval
    {
        public TimeInterval(DateTime start, DateTime end)
        {
            Start = start;
            End = end < start ? start : end;
        }

        public TimeInterval(DateTime start, TimeSpan duration)
            : this(start, start + duration)
        {
        }

        public DateTime Start { get; private set; }

        public DateTime End { get; private set; }

        public TimeSpan Duration
        {
            get { return End - Start; }
        }

        public bool IntersectsWith(TimeInterval interval)
        {
            return Start < interval.End && interval.Start < End;
        }
    }

    public class TimeIntervalCollection : Collection<TimeInterval>
    {
        public DateTime Start
        {
            get { return Count == 0 ? DateTime.MinValue : this.Min(i => i.Start); }
        }

        public DateTime End
        {
            get { return Count == 0 ? DateTime.MinValue : this.Max(i => i.End); }
        }

        /// <summary>From the first start to the last end.</summary>
        public TimeSpan Duration
        {
            get { return End - Start; }
        }

        /// <summary>Makes <paramref name="interval"/> the only interval.</summary>
        public void SetContent(TimeInterval interval)
        {
            Clear();
            Add(interval);
        }
    }

    /// <summary>A list of appointments; the occurrences of patterns in it are counted as theirs.</summary>
    public class AppointmentBaseCollection : Collection<Appointment>
    {
        /// <summary>The appointments of the list (occurrences of its patterns included) in <paramref name="interval"/>.</summary>
        public AppointmentBaseCollection GetAppointments(TimeInterval interval)
        {
            AppointmentBaseCollection result = new AppointmentBaseCollection();
            foreach (Appointment appointment in this.ToList())
                foreach (Appointment occurrence in appointment.GetOccurrences(interval.Start, interval.End))
                    result.Add(occurrence);
            return result;
        }
    }

    /// <summary>The storage's appointments; adding, removing and changing them is reported by the storage.</summary>
    public class AppointmentCollection : AppointmentBaseCollection
    {
        private readonly AppointmentStorage _storage;

        internal AppointmentCollection(AppointmentStorage storage)
        {
            _storage = storage;
        }

        protected override void InsertItem(int index, Appointment item)
        {
            base.InsertItem(index, item);
            item.Storage = _storage;
            _storage.OnInserted(item);
        }

        protected override void RemoveItem(int index)
        {
            Appointment item = this[index];
            base.RemoveItem(index);
            item.Storage = null;
            _storage.OnDeleted(item);
        }

        protected override void ClearItems()
        {
            List<Appointment> items = this.ToList();
            base.ClearItems();
            foreach (Appointment item in items)
            {
                item.Storage = null;
                _storage.OnDeleted(item);
            }
        }

        public void WriteXml(string fileName)
        {
            ToXml().Save(fileName);
        }

        public void WriteXml(Stream stream)
        {
            ToXml().Save(stream);
        }

        /// <summary>Adds the appointments of an "Items" element read from the file.</summary>
        public void ReadXml(string fileName)
        {
            FromXml(XElement.Load(fileName));
        }

        public void ReadXml(Stream stream)
        {
            FromXml(XElement.Load(stream));
        }

        private XElement ToXml()
        {
            return new XElement("Items", this.Select(a => AppointmentToXml("Appointment", a)));
        }

        private XElement AppointmentToXml(string name, Appointment a)
        {
            XElement element = new XElement(name,
                new XAttribute("Type", a.Type),
                new XAttribute("Start", a.Start.ToString("o", CultureInfo.InvariantCulture)),
                new XAttribute("End", a.End.ToString("o", CultureInfo.InvariantCulture)),
                new XAttribute("AllDay", a.AllDay),
                new XAttribute("Subject", a.Subject),
                new XAttribute("Location", a.Location),
                new XAttribute("Description", a.Description),
                new XAttribute("Label", a.LabelId),
                new XAttribute("Status", a.StatusId));
            if (a.RecurrenceIndex >= 0)
                element.Add(new XAttribute("RecurrenceIndex", a.RecurrenceIndex));
            foreach (AppointmentCustomFieldMapping mapping in _storage.CustomFieldMappings)
            {
                object value = a.CustomFields[mapping.Name];
                if (value != null)
                    element.Add(new XElement("CustomField", new XAttribute("Name", mapping.Member), Convert.ToString(value, CultureInfo.InvariantCulture)));
            }
            if (a.Type == AppointmentType.Pattern)
            {
                RecurrenceInfo r = a.RecurrenceInfo;
                element.Add(new XElement("RecurrenceInfo",
                    new XAttribute("Type", r.Type),
                    new XAttribute("Start", r.Start.ToString("o", CultureInfo.InvariantCulture)),
                    new XAttribute("End", r.End.ToString("o", CultureInfo.InvariantCulture)),
                    new XAttribute("Range", r.Range),
                    new XAttribute("OccurrenceCount", r.OccurrenceCount),
                    new XAttribute("Periodicity", r.Periodicity),
                    new XAttribute("WeekDays", (int)r.WeekDays),
                    new XAttribute("DayNumber", r.DayNumber),
                    new XAttribute("Month", r.Month),
                    new XAttribute("WeekOfMonth", r.WeekOfMonth)));
                foreach (Appointment exception in a.Exceptions)
                    element.Add(AppointmentToXml("Exception", exception));
            }
            return element;
        }

        private void FromXml(XElement items)
        {
            foreach (XElement element in items.Elements("Appointment"))
                Add(AppointmentFromXml(element, null));
        }

        private Appointment AppointmentFromXml(XElement element, Appointment pattern)
        {
            Appointment a = new Appointment((AppointmentType)Enum.Parse(typeof(AppointmentType), (string)element.Attribute("Type")));
            a.Start = ReadDate(element, "Start");
            a.End = ReadDate(element, "End");
            a.AllDay = (bool)element.Attribute("AllDay");
            a.Subject = (string)element.Attribute("Subject");
            a.Location = (string)element.Attribute("Location");
            a.Description = (string)element.Attribute("Description");
            a.LabelId = (int)element.Attribute("Label");
            a.StatusId = (int)element.Attribute("Status");
            a.RecurrenceIndex = (int?)element.Attribute("RecurrenceIndex") ?? -1;
            foreach (XElement field in element.Elements("CustomField"))
            {
                AppointmentCustomFieldMapping mapping = _storage.CustomFieldMappings.FirstOrDefault(m => m.Member == (string)field.Attribute("Name"));
                if (mapping != null)
                    a.CustomFields.Set(mapping.Name, ConvertValue(field.Value, mapping.ValueType));
            }
            XElement rule = element.Element("RecurrenceInfo");
            if (rule != null)
            {
                RecurrenceInfo r = a.RecurrenceInfo;
                r.Type = (RecurrenceType)Enum.Parse(typeof(RecurrenceType), (string)rule.Attribute("Type"));
                r.Start = ReadDate(rule, "Start");
                r.End = ReadDate(rule, "End");
                r.Range = (RecurrenceRange)Enum.Parse(typeof(RecurrenceRange), (string)rule.Attribute("Range"));
                r.OccurrenceCount = (int)rule.Attribute("OccurrenceCount");
                r.Periodicity = (int)rule.Attribute("Periodicity");
                r.WeekDays = (WeekDays)(int)rule.Attribute("WeekDays");
                r.DayNumber = (int)rule.Attribute("DayNumber");
                r.Month = (int)rule.Attribute("Month");
                r.WeekOfMonth = (WeekOfMonth)Enum.Parse(typeof(WeekOfMonth), (string)rule.Attribute("WeekOfMonth"));
            }
            if (pattern != null)
                a.RecurrencePattern = pattern;
            foreach (XElement exception in element.Elements("Exception"))
                a.Exceptions.Add(AppointmentFromXml(exception, a));
            return a;
        }

        private static DateTime ReadDate(XElement element, string name)
        {
            return DateTime.Parse((string)element.Attribute(name), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        private static object ConvertValue(string text, FieldValueType type)
        {
            return type == FieldValueType.Integer ? (object)int.Parse(text, CultureInfo.InvariantCulture) : text;
        }
    }

    public class AppointmentStorage
    {
        private readonly SchedulerStorage _owner;

        internal AppointmentStorage(SchedulerStorage owner)
        {
            _owner = owner;
            Items = new AppointmentCollection(this);
            // Labels start empty in this stub, whereas a DevExpress appointment storage comes
            // filled with its default labels, so a label id only resolves here once the caller has
            // added that label.
            Labels = new AppointmentLabelCollection();
            Statuses = new AppointmentStatusCollection
            {
                new AppointmentStatus(AppointmentStatusType.Free, Color.White, "Free"),
                new AppointmentStatus(AppointmentStatusType.Tentative, Color.LightBlue, "Tentative"),
                new AppointmentStatus(AppointmentStatusType.Busy, Color.Blue, "Busy"),
                new AppointmentStatus(AppointmentStatusType.OutOfOffice, Color.Purple, "Out Of Office")
            };
            CustomFieldMappings = new AppointmentCustomFieldMappingCollection();
        }

        public AppointmentCollection Items { get; private set; }

        public AppointmentLabelCollection Labels { get; private set; }

        public AppointmentStatusCollection Statuses { get; private set; }

        public AppointmentCustomFieldMappingCollection CustomFieldMappings { get; private set; }

        /// <summary>Whether the appointment is not (yet) in the storage.</summary>
        public bool IsNewAppointment(Appointment appointment)
        {
            Appointment owner = appointment.RecurrencePattern ?? appointment;
            return !Items.Contains(owner);
        }

        internal void OnInserted(Appointment appointment)
        {
            _owner.OnInserted(appointment);
        }

        internal void OnDeleted(Appointment appointment)
        {
            _owner.OnDeleted(appointment);
        }

        internal void OnChanged(Appointment appointment)
        {
            _owner.OnChanged(appointment);
        }
    }

    public class PersistentObjectsEventArgs : EventArgs
    {
        public PersistentObjectsEventArgs(IList<object> objects)
        {
            Objects = new ReadOnlyCollection<object>(objects);
        }

        public ReadOnlyCollection<object> Objects { get; private set; }
    }

    public delegate void PersistentObjectsEventHandler(object sender, PersistentObjectsEventArgs e);

    public partial class SchedulerStorage : Component
    {
        public SchedulerStorage()
        {
            Appointments = new AppointmentStorage(this);
        }

        public SchedulerStorage(IContainer container)
            : this()
        {
            if (container != null)
                container.Add(this);
        }

        public event PersistentObjectsEventHandler AppointmentsInserted;

        public event PersistentObjectsEventHandler AppointmentsDeleted;

        public event PersistentObjectsEventHandler AppointmentsChanged;

        public AppointmentStorage Appointments { get; private set; }

        /// <summary>A new appointment (not yet in the storage); a pattern gets a rule starting today.</summary>
        public Appointment CreateAppointment(AppointmentType type)
        {
            Appointment appointment = new Appointment(type);
            if (type == AppointmentType.Pattern)
                appointment.RecurrenceInfo.Start = DateTime.Today;
            return appointment;
        }

        /// <summary>The appointments and occurrences that fall between <paramref name="start"/> and <paramref name="end"/>.</summary>
        public AppointmentBaseCollection GetAppointments(DateTime start, DateTime end)
        {
            return Appointments.Items.GetAppointments(new TimeInterval(start, end));
        }

        public AppointmentBaseCollection GetAppointments(TimeInterval interval)
        {
            return Appointments.Items.GetAppointments(interval);
        }

        internal void OnInserted(Appointment appointment)
        {
            Raise(AppointmentsInserted, appointment);
        }

        internal void OnDeleted(Appointment appointment)
        {
            Raise(AppointmentsDeleted, appointment);
        }

        internal void OnChanged(Appointment appointment)
        {
            Raise(AppointmentsChanged, appointment);
        }

        private void Raise(PersistentObjectsEventHandler handler, Appointment appointment)
        {
            if (handler != null)
                handler(this, new PersistentObjectsEventArgs(new List<object> { appointment }));
        }
    }

    /// <summary>Finds the appointments of a list that overlap an appointment (each of its occurrences) in a time span.</summary>
    public class AppointmentConflictsCalculator
    {
        private readonly AppointmentBaseCollection _appointments;

        public AppointmentConflictsCalculator(AppointmentBaseCollection appointments)
        {
            _appointments = appointments;
        }

        public AppointmentBaseCollection CalculateConflicts(Appointment appointment, TimeInterval interval)
        {
            Appointment source = appointment.CopySource ?? appointment;
            Appointment series = source.RecurrencePattern ?? source;
            List<Appointment> own = appointment.Type == AppointmentType.Pattern
                ? appointment.GetOccurrences(interval.Start, interval.End).ToList()
                : new List<Appointment> { appointment };
            AppointmentBaseCollection conflicts = new AppointmentBaseCollection();
            foreach (Appointment other in _appointments.GetAppointments(interval))
            {
                if (other == appointment || other == source || (other.RecurrencePattern ?? other) == series)
                    continue;
                if (own.Any(a => a.Start < other.End && other.Start < a.End))
                    conflicts.Add(other);
            }
            return conflicts;
        }
    }
}
