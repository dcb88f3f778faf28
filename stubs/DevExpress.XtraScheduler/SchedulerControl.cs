// Stand-in for the DevExpress Windows Forms scheduler control (DevExpress.XtraScheduler.SchedulerControl)
// as part 058 drives it: it shows the appointments of a storage in day, work-week, week, month, timeline
// or Gantt view from a start date, draws day views as rows of the time scale beside a time ruler and the
// other views as day cells, lets a span of time or an appointment be selected, and raises the events
// through which its host shows its own forms, images, drawing and menus. Written from that caller.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraScheduler.Drawing;

namespace DevExpress.XtraScheduler
{
    public partial class SchedulerControl : Control
    {
        private const int RulerWidth = 50;
        private const int HeaderHeight = 20;
        private SchedulerStorage _storage;
        private SchedulerViewType _activeViewType = SchedulerViewType.Day;
        private DateTime _start = DateTime.Today;
        private DateTime? _selectionAnchor;
        private readonly List<KeyValuePair<Rectangle, Appointment>> _drawn = new List<KeyValuePair<Rectangle, Appointment>>();

        public SchedulerControl()
        {
            Views = new SchedulerViewRepository(this);
            SelectedAppointments = new AppointmentBaseCollection();
            SelectedInterval = new TimeInterval(_start, TimeSpan.FromMinutes(30));
            OptionsView = new SchedulerOptionsView { FirstDayOfWeek = FirstDayOfWeek.System };
            OptionsBehavior = new SchedulerOptionsBehavior();
            OptionsCustomization = new SchedulerOptionsCustomization();
            Appearance = new SchedulerAppearance();
            LookAndFeel = new UserLookAndFeel();
            ResourceColorSchemas = new SchedulerColorSchemaCollection();
            ResourceNavigator = new ResourceNavigator();
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
        }

        public event EventHandler ActiveViewChanged;

        public event ActiveViewChangingEventHandler ActiveViewChanging;

        public event AppointmentConflictEventHandler AllowAppointmentConflicts;

        public event CustomDrawObjectEventHandler CustomDrawAppointment;

        public event DeleteRecurrentAppointmentFormEventHandler DeleteRecurrentAppointmentFormShowing;

        public event AppointmentFormEventHandler EditAppointmentFormShowing;

        public event GotoDateFormEventHandler GotoDateFormShowing;

        public event AppointmentImagesEventHandler InitAppointmentImages;

        public event PreparePopupMenuEventHandler PreparePopupMenu;

        public event EventHandler VisibleIntervalChanged;

        public SchedulerStorage Storage
        {
            get { return _storage; }
            set
            {
                if (_storage != null)
                {
                    _storage.AppointmentsInserted -= OnStorageChanged;
                    _storage.AppointmentsDeleted -= OnStorageChanged;
                    _storage.AppointmentsChanged -= OnStorageChanged;
                }
                _storage = value;
                if (_storage != null)
                {
                    _storage.AppointmentsInserted += OnStorageChanged;
                    _storage.AppointmentsDeleted += OnStorageChanged;
                    _storage.AppointmentsChanged += OnStorageChanged;
                }
                Invalidate();
            }
        }

        public SchedulerViewRepository Views { get; private set; }

        public DayView DayView
        {
            get { return Views.DayView; }
        }

        public WorkWeekView WorkWeekView
        {
            get { return Views.WorkWeekView; }
        }

        public SchedulerViewBase ActiveView
        {
            get { return Views[_activeViewType]; }
        }

        /// <summary>The view shown; the change can be cancelled by an ActiveViewChanging handler.</summary>
        public SchedulerViewType ActiveViewType
        {
            get { return _activeViewType; }
            set
            {
                if (value == _activeViewType)
                    return;
                ActiveViewChangingEventArgs e = new ActiveViewChangingEventArgs(Views[value]);
                if (ActiveViewChanging != null)
                    ActiveViewChanging(this, e);
                if (e.Cancel)
                    return;
                _activeViewType = value;
                if (ActiveViewChanged != null)
                    ActiveViewChanged(this, EventArgs.Empty);
                OnVisibleIntervalChanged();
            }
        }

        /// <summary>The first date shown.</summary>
        public DateTime Start
        {
            get { return _start; }
            set
            {
                _start = value.Date;
                OnVisibleIntervalChanged();
            }
        }

        public TimeInterval SelectedInterval { get; internal set; }

        public AppointmentBaseCollection SelectedAppointments { get; private set; }

        public SchedulerOptionsView OptionsView { get; private set; }

        public SchedulerOptionsBehavior OptionsBehavior { get; private set; }

        public SchedulerOptionsCustomization OptionsCustomization { get; private set; }

        public SchedulerAppearance Appearance { get; private set; }

        public UserLookAndFeel LookAndFeel { get; private set; }

        public SchedulerColorSchemaCollection ResourceColorSchemas { get; private set; }

        public ResourceNavigator ResourceNavigator { get; private set; }

        public void GoToToday()
        {
            Start = DateTime.Today;
            SelectedInterval = new TimeInterval(DateTime.Today, ActiveView.RowSpan);
        }

        /// <summary>Deletes the appointment; for an occurrence, a DeleteRecurrentAppointmentFormShowing handler
        /// chooses the occurrence, the series or nothing.</summary>
        public void DeleteAppointment(Appointment appointment)
        {
            if (_storage == null || appointment == null)
                return;
            RecurrentAppointmentAction action = RecurrentAppointmentAction.Series;
            if (appointment.RecurrencePattern != null)
            {
                DeleteRecurrentAppointmentFormEventArgs e = new DeleteRecurrentAppointmentFormEventArgs(appointment);
                // When no handler sets Handled, the stub shows no dialog and deletes according to
                // QueryResult, which defaults to Occurrence, so only this occurrence goes;
                // DevExpress shows its own delete-recurrence dialog in that case.
                if (DeleteRecurrentAppointmentFormShowing != null)
                    DeleteRecurrentAppointmentFormShowing(this, e);
                action = e.Handled && e.DialogResult == DialogResult.Cancel ? RecurrentAppointmentAction.Cancel : e.QueryResult;
            }
            if (action == RecurrentAppointmentAction.Cancel)
                return;
            SelectedAppointments.Remove(appointment);
            if (action == RecurrentAppointmentAction.Series && appointment.RecurrencePattern != null)
                appointment.RecurrencePattern.Delete();
            else
                appointment.Delete();
            Invalidate();
        }

        /// <summary>Asks the host to edit the appointment.</summary>
        internal void ShowEditAppointmentForm(Appointment appointment)
        {
            AppointmentFormEventArgs e = new AppointmentFormEventArgs(appointment);
            // No form is shown whether or not a handler sets Handled, and without a handler the
            // appointment is left as it is; DevExpress shows its built-in appointment editor
            // unless the handler sets Handled.
            if (EditAppointmentFormShowing != null)
                EditAppointmentFormShowing(this, e);
            Invalidate();
        }

        /// <summary>A new appointment over the selected span, given to the host to edit.</summary>
        internal void CreateNewAppointment(bool allDay, bool recurring)
        {
            if (_storage == null)
                return;
            Appointment appointment = _storage.CreateAppointment(recurring ? AppointmentType.Pattern : AppointmentType.Normal);
            appointment.Start = allDay ? SelectedInterval.Start.Date : SelectedInterval.Start;
            appointment.End = allDay ? SelectedInterval.Start.Date.AddDays(1) : SelectedInterval.End;
            appointment.AllDay = allDay;
            if (recurring)
                appointment.RecurrenceInfo.Start = appointment.Start;
            ShowEditAppointmentForm(appointment);
        }

        internal void ShowGotoDateForm()
        {
            GotoDateFormEventArgs e = new GotoDateFormEventArgs(SelectedInterval.Start.Date, _activeViewType);
            // If no handler sets Handled with DialogResult.OK, the date and view stay as they are;
            // DevExpress shows its own go-to-date dialog when the event is not handled.
            if (GotoDateFormShowing != null)
                GotoDateFormShowing(this, e);
            if (e.Handled && e.DialogResult == DialogResult.OK)
            {
                ActiveViewType = e.SchedulerViewType;
                Start = e.Date;
            }
        }

        /// <summary>Whether the appointment may be stored where it is, after the AllowAppointmentConflicts handlers.</summary>
        internal bool AllowsConflictsOf(Appointment appointment)
        {
            if (_storage == null || OptionsCustomization.AllowAppointmentConflicts == AppointmentConflictsMode.Allowed)
                return true;
            AppointmentBaseCollection conflicts = new AppointmentConflictsCalculator(_storage.Appointments.Items)
                .CalculateConflicts(appointment, new TimeInterval(appointment.Start, appointment.End));
            AppointmentConflictEventArgs e = new AppointmentConflictEventArgs(conflicts);
            if (OptionsCustomization.AllowAppointmentConflicts == AppointmentConflictsMode.Custom && AllowAppointmentConflicts != null)
                AllowAppointmentConflicts(this, e);
            return e.Allow;
        }

        /// <summary>The first day shown by the active view.</summary>
        internal DateTime VisibleStart
        {
            get
            {
                switch (_activeViewType)
                {
                    case SchedulerViewType.Day:
                        return _start;
                    case SchedulerViewType.WorkWeek:
                        return WorkWeekView.ShowFullWeek ? WeekStart(_start) : _start.AddDays(-(((int)_start.DayOfWeek + 6) % 7));
                    case SchedulerViewType.Month:
                        return WeekStart(new DateTime(_start.Year, _start.Month, 1));
                    default:
                        return WeekStart(_start);
                }
            }
        }

        private DateTime WeekStart(DateTime day)
        {
            DayOfWeek first = OptionsView.FirstDayOfWeek == FirstDayOfWeek.System
                ? System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek
                : (DayOfWeek)(int)OptionsView.FirstDayOfWeek;
            return day.AddDays(-(((int)day.DayOfWeek - (int)first + 7) % 7));
        }

        private bool IsDayView
        {
            get { return ActiveView is DayView; }
        }

        private int Columns
        {
            get { return IsDayView ? ActiveView.VisibleDays : 7; }
        }

        private int Rows
        {
            get { return IsDayView ? (int)Math.Ceiling(TimeSpan.FromDays(1).TotalMinutes / ActiveView.RowSpan.TotalMinutes) : ActiveView.VisibleDays / 7; }
        }

        private Rectangle CellArea
        {
            get
            {
                int left = IsDayView ? RulerWidth : 0;
                return new Rectangle(left, HeaderHeight, Math.Max(1, ClientSize.Width - left), Math.Max(1, ClientSize.Height - HeaderHeight));
            }
        }

        private TimeInterval CellInterval(int column, int row)
        {
            DateTime start = VisibleStart;
            return IsDayView
                ? new TimeInterval(start.AddDays(column) + TimeSpan.FromTicks(ActiveView.RowSpan.Ticks * row), ActiveView.RowSpan)
                : new TimeInterval(start.AddDays(row * 7 + column), TimeSpan.FromDays(1));
        }

        private Rectangle CellBounds(int column, int row)
        {
            Rectangle area = CellArea;
            int width = area.Width / Columns, height = area.Height / Math.Max(1, Rows);
            return new Rectangle(area.Left + column * width, area.Top + row * height, width, height);
        }

        /// <summary>What is under <paramref name="point"/>: an appointment, a cell or the time ruler.</summary>
        internal SchedulerHitInfo HitTest(Point point)
        {
            foreach (KeyValuePair<Rectangle, Appointment> drawn in _drawn)
                if (drawn.Key.Contains(point))
                    return new SchedulerHitInfo(SchedulerHitTest.AppointmentContent, new TimeInterval(drawn.Value.Start, drawn.Value.End), drawn.Value);
            Rectangle area = CellArea;
            int column = Math.Max(0, Math.Min(Columns - 1, (point.X - area.Left) * Columns / area.Width));
            int row = Math.Max(0, Math.Min(Rows - 1, (point.Y - area.Top) * Math.Max(1, Rows) / area.Height));
            SchedulerHitTest test = IsDayView && point.X < RulerWidth ? SchedulerHitTest.Ruler : point.Y < HeaderHeight ? SchedulerHitTest.None : SchedulerHitTest.Cell;
            return new SchedulerHitInfo(test, CellInterval(column, row), null);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            SchedulerHitInfo hit = HitTest(e.Location);
            if (hit.Appointment != null)
            {
                if (!SelectedAppointments.Contains(hit.Appointment))
                {
                    SelectedAppointments.Clear();
                    SelectedAppointments.Add(hit.Appointment);
                }
            }
            else if (e.Button == MouseButtons.Left && hit.HitTest == SchedulerHitTest.Cell)
            {
                SelectedAppointments.Clear();
                _selectionAnchor = hit.ViewInfo.Interval.Start;
                SelectedInterval = hit.ViewInfo.Interval;
            }
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_selectionAnchor != null && e.Button == MouseButtons.Left)
            {
                TimeInterval cell = HitTest(e.Location).ViewInfo.Interval;
                DateTime anchor = _selectionAnchor.Value;
                SelectedInterval = cell.Start < anchor ? new TimeInterval(cell.Start, anchor + ActiveView.RowSpan) : new TimeInterval(anchor, cell.End);
                Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _selectionAnchor = null;
            if (e.Button == MouseButtons.Right)
            {
                SchedulerPopupMenu menu = SchedulerPopupMenu.Build(this, HitTest(e.Location));
                if (PreparePopupMenu != null)
                    PreparePopupMenu(this, new PreparePopupMenuEventArgs(menu));
                menu.CreateContextMenuStrip().Show(this, e.Location);
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            SchedulerHitInfo hit = HitTest(e.Location);
            if (hit.Appointment != null)
                ShowEditAppointmentForm(hit.Appointment);
            else if (hit.HitTest == SchedulerHitTest.Cell)
                CreateNewAppointment(false, false);
            base.OnMouseDoubleClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            GraphicsCache cache = new GraphicsCache(g);
            g.Clear(BackColor);
            _drawn.Clear();
            for (int column = 0; column < Columns; column++)
            {
                DateTime day = CellInterval(column, 0).Start.Date;
                Rectangle header = new Rectangle(CellBounds(column, 0).Left, 0, CellBounds(column, 0).Width, HeaderHeight);
                TextRenderer.DrawText(g, IsDayView ? day.ToString("ddd d") : day.ToString("ddd"), Font, header, ForeColor);
                for (int row = 0; row < Rows; row++)
                {
                    Rectangle bounds = CellBounds(column, row);
                    bool selected = SelectedAppointments.Count == 0 && SelectedInterval != null && SelectedInterval.IntersectsWith(CellInterval(column, row));
                    if (selected)
                        using (Brush brush = new SolidBrush(Appearance.Selection.BackColor))
                            g.FillRectangle(brush, bounds);
                    g.DrawRectangle(Pens.LightGray, bounds);
                    if (!IsDayView)
                        TextRenderer.DrawText(g, CellInterval(column, row).Start.Day.ToString(), Font, bounds, ForeColor, TextFormatFlags.Right | TextFormatFlags.Top);
                }
            }
            if (IsDayView)
                for (int row = 0; row < Rows; row++)
                {
                    Rectangle bounds = CellBounds(0, row);
                    TextRenderer.DrawText(g, CellInterval(0, row).Start.ToString("HH:mm"), Font, new Rectangle(0, bounds.Top, RulerWidth, bounds.Height), ForeColor);
                }
            if (_storage == null)
                return;
            TimeInterval visible = ActiveView.GetVisibleIntervals()[0];
            foreach (Appointment appointment in _storage.GetAppointments(visible))
                DrawAppointment(cache, appointment);
        }

        private void DrawAppointment(GraphicsCache cache, Appointment appointment)
        {
            Rectangle bounds = AppointmentBounds(appointment);
            if (bounds.IsEmpty)
                return;
            _drawn.Add(new KeyValuePair<Rectangle, Appointment>(bounds, appointment));
            AppearanceObject appearance = new AppearanceObject { Font = Font, ForeColor = ForeColor };
            if (_storage.Appointments.Labels.Count > appointment.LabelId && appointment.LabelId >= 0)
                appearance.BackColor = _storage.Appointments.Labels[appointment.LabelId].Color;
            else
                appearance.BackColor = Color.White;
            AppointmentViewInfo info = new AppointmentViewInfo(appointment, appointment.Subject, appearance) { Bounds = bounds, BackColor = appearance.BackColor };
            using (Brush brush = new SolidBrush(appearance.BackColor))
                cache.Graphics.FillRectangle(brush, bounds);
            cache.Graphics.DrawRectangle(SelectedAppointments.Contains(appointment) ? Pens.Black : Pens.Gray, bounds);
            // The background and border are already drawn before this handler runs, and images are
            // drawn after it regardless; Handled here only skips the text, whereas in DevExpress
            // setting Handled suppresses the control's default painting of the appointment.
            CustomDrawObjectEventArgs custom = new CustomDrawObjectEventArgs(cache, bounds, info);
            if (CustomDrawAppointment != null)
                CustomDrawAppointment(this, custom);
            int left = bounds.Left + 2;
            AppointmentImageInfoCollection images = new AppointmentImageInfoCollection();
            if (InitAppointmentImages != null)
                InitAppointmentImages(this, new AppointmentImagesEventArgs(appointment, images));
            foreach (AppointmentImageInfo image in images)
            {
                Image picture = images.ImageOf(image);
                if (picture != null)
                {
                    cache.Graphics.DrawImage(picture, left, bounds.Top + 2);
                    left += picture.Width + 2;
                }
            }
            if (!custom.Handled)
                TextRenderer.DrawText(cache.Graphics, info.DisplayText, Font, new Rectangle(left, bounds.Top, bounds.Right - left, bounds.Height), ForeColor, TextFormatFlags.Left | TextFormatFlags.Top | TextFormatFlags.EndEllipsis);
        }

        /// <summary>Where the appointment is drawn: in a day view from its start to its end time in its
        /// day's column, otherwise as a line in its first day's cell.</summary>
        private Rectangle AppointmentBounds(Appointment appointment)
        {
            DateTime first = VisibleStart;
            int day = (int)(appointment.Start.Date - first).TotalDays;
            if (day < 0)
                day = 0;
            if (IsDayView)
            {
                if (day >= Columns)
                    return Rectangle.Empty;
                Rectangle column = CellBounds(day, 0);
                int height = CellBounds(0, 0).Height * Rows;
                DateTime dayStart = first.AddDays(day);
                double top = Math.Max(0, (appointment.Start - dayStart).TotalDays), bottom = Math.Min(1, (appointment.End - dayStart).TotalDays);
                return new Rectangle(column.Left + 4, column.Top + (int)(top * height), column.Width - 8, Math.Max(Font.Height, (int)((bottom - top) * height)));
            }
            if (day >= ActiveView.VisibleDays)
                return Rectangle.Empty;
            Rectangle cell = CellBounds(day % 7, day / 7);
            int line = _drawn.Count(d => cell.Contains(d.Key.Location)) + 1;
            return new Rectangle(cell.Left + 2, cell.Top + line * (Font.Height + 2), cell.Width - 4, Font.Height + 1);
        }

        /// <summary>Deleted appointments leave the selection.</summary>
        private void OnStorageChanged(object sender, PersistentObjectsEventArgs e)
        {
            foreach (Appointment selected in SelectedAppointments.ToList())
                if (selected.Type == AppointmentType.DeletedOccurrence || _storage.Appointments.IsNewAppointment(selected))
                    SelectedAppointments.Remove(selected);
            Invalidate();
        }

        internal void OnVisibleIntervalChanged()
        {
            Invalidate();
            if (VisibleIntervalChanged != null)
                VisibleIntervalChanged(this, EventArgs.Empty);
        }
    }
}
