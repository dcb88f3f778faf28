// Stand-in for the DevExpress scheduler's popup menus and their commands (DevExpress.XtraScheduler
// SchedulerPopupMenu, SchedulerMenuItem, SchedulerMenuItemId; DevExpress.XtraScheduler.Commands) as part
// 058 changes them: the menus of a cell, of the time ruler and of an appointment, their items by id, and
// what the items do on the control. Written from that caller.
using System;
using System.Linq;
using DevExpress.Utils.Menu;
using DevExpress.XtraScheduler.Commands;

namespace DevExpress.XtraScheduler
{
    /// <summary>
    /// Build picks the appointment menu when the hit has an appointment, and otherwise a cell menu
    /// whose id, and whose extra ruler item, depend on whether the time ruler was hit. Each item
    /// built with a command runs it on click; the commands call into the control, or change the
    /// appointment and then invalidate the control. GetMenuItemById and GetPopupMenuById search
    /// depth-first in item order and return the first match. RemoveMenuItem drops matching items at
    /// every depth and walks a copy of the list so removing items during the loop is allowed.
    /// </summary>
    public enum SchedulerMenuItemId
    {
        Custom,
        DefaultMenu,
        RulerMenu,
        AppointmentMenu,
        NewAppointment,
        NewAllDayEvent,
        NewRecurringAppointment,
        NewRecurringEvent,
        GotoToday,
        GotoDate,
        SwitchViewMenu,
        SwitchToDayView,
        SwitchToWorkWeekView,
        SwitchToWeekView,
        SwitchToMonthView,
        SwitchToTimelineView,
        CustomizeTimeRuler,
        OpenAppointment,
        EditSeries,
        RestoreOccurrence,
        LabelSubMenu,
        StatusSubMenu,
        DeleteAppointment
    }

    public class SchedulerMenuItem : DXMenuItem
    {
        public SchedulerMenuItem(string caption, EventHandler click)
            : base(caption, click)
        {
            Id = SchedulerMenuItemId.Custom;
        }

        internal SchedulerMenuItem(SchedulerMenuItemId id, string caption, SchedulerCommand command)
            : base(caption)
        {
            Id = id;
            if (command != null)
                Click += (s, e) => command.Execute();
        }

        public SchedulerMenuItemId Id { get; private set; }
    }

    public class SchedulerPopupMenu : DXSubMenuItem
    {
        public SchedulerPopupMenu(SchedulerMenuItemId id)
        {
            Id = id;
        }

        public SchedulerMenuItemId Id { get; private set; }

        /// <summary>The item of <paramref name="id"/> in this menu or its submenus, or null.</summary>
        public SchedulerMenuItem GetMenuItemById(SchedulerMenuItemId id)
        {
            foreach (DXMenuItem item in Items)
            {
                SchedulerMenuItem found = item as SchedulerMenuItem;
                if (found != null && found.Id == id)
                    return found;
                SchedulerPopupMenu sub = item as SchedulerPopupMenu;
                if (sub != null && (found = sub.GetMenuItemById(id)) != null)
                    return found;
            }
            return null;
        }

        /// <summary>The submenu of <paramref name="id"/> at any depth, or null.</summary>
        public SchedulerPopupMenu GetPopupMenuById(SchedulerMenuItemId id)
        {
            foreach (SchedulerPopupMenu sub in Items.OfType<SchedulerPopupMenu>())
            {
                if (sub.Id == id)
                    return sub;
                SchedulerPopupMenu found = sub.GetPopupMenuById(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public void RemoveMenuItem(SchedulerMenuItemId id)
        {
            foreach (DXMenuItem item in Items.ToList())
            {
                SchedulerMenuItem match = item as SchedulerMenuItem;
                SchedulerPopupMenu sub = item as SchedulerPopupMenu;
                if ((match != null && match.Id == id) || (sub != null && sub.Id == id))
                    Items.Remove(item);
                else if (sub != null)
                    sub.RemoveMenuItem(id);
            }
        }

        internal static SchedulerPopupMenu Build(SchedulerControl control, SchedulerHitInfo hit)
        {
            if (hit.Appointment != null)
            {
                Appointment appointment = hit.Appointment;
                SchedulerPopupMenu menu = new SchedulerPopupMenu(SchedulerMenuItemId.AppointmentMenu);
                // Captions are fixed English text in this stub, whereas the library takes its menu
                // texts from its localizer.
                menu.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.OpenAppointment, "&Open", new EditAppointmentCommand(control, appointment)));
                if (appointment.IsRecurring)
                    menu.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.EditSeries, "Edit Series", new EditAppointmentCommand(control, appointment.RecurrencePattern ?? appointment)));
                if (appointment.IsException)
                    menu.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.RestoreOccurrence, "Restore Default State", new RestoreOccurrenceCommand(control, appointment)));
                SchedulerPopupMenu labels = new SchedulerPopupMenu(SchedulerMenuItemId.LabelSubMenu) { Caption = "&Label As" };
                if (control.Storage != null)
                    for (int i = 0; i < control.Storage.Appointments.Labels.Count; i++)
                        labels.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.Custom, control.Storage.Appointments.Labels[i].MenuCaption, new SetLabelCommand(control, appointment, i)));
                menu.Items.Add(labels);
                // This status submenu is added with no items, unlike the library, whose "Show Time
                // As" submenu lists the storage's statuses to choose from.
                menu.Items.Add(new SchedulerPopupMenu(SchedulerMenuItemId.StatusSubMenu) { Caption = "&Show Time As" });
                menu.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.DeleteAppointment, "&Delete", new DeleteAppointmentCommand(control, appointment)) { BeginGroup = true });
                return menu;
            }
            SchedulerPopupMenu cellMenu = new SchedulerPopupMenu(hit.HitTest == SchedulerHitTest.Ruler ? SchedulerMenuItemId.RulerMenu : SchedulerMenuItemId.DefaultMenu);
            cellMenu.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.NewAppointment, "New App&ointment", new NewAppointmentCommand(control, false, false)));
            cellMenu.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.NewAllDayEvent, "New All Day &Event", new NewAppointmentCommand(control, true, false)));
            cellMenu.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.NewRecurringAppointment, "New Recurring &Appointment", new NewAppointmentCommand(control, false, true)));
            cellMenu.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.NewRecurringEvent, "New Recurring E&vent", new NewAppointmentCommand(control, true, true)));
            cellMenu.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.GotoToday, "Go to &Today", new GotoTodayCommand(control)) { BeginGroup = true });
            cellMenu.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.GotoDate, "&Go to Date...", new GotoDateCommand(control)));
            SchedulerPopupMenu views = new SchedulerPopupMenu(SchedulerMenuItemId.SwitchViewMenu) { Caption = "Change View To", BeginGroup = true };
            views.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.SwitchToDayView, "&Day View", new SwitchViewCommand(control, SchedulerViewType.Day)));
            views.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.SwitchToWorkWeekView, "W&ork Week View", new SwitchViewCommand(control, SchedulerViewType.WorkWeek)));
            views.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.SwitchToWeekView, "&Week View", new SwitchViewCommand(control, SchedulerViewType.Week)));
            views.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.SwitchToMonthView, "&Month View", new SwitchViewCommand(control, SchedulerViewType.Month)));
            views.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.SwitchToTimelineView, "&Timeline View", new SwitchViewCommand(control, SchedulerViewType.Timeline)));
            cellMenu.Items.Add(views);
            if (hit.HitTest == SchedulerHitTest.Ruler)
                cellMenu.Items.Add(new SchedulerMenuItem(SchedulerMenuItemId.CustomizeTimeRuler, "Customize Time Ruler...", null));
            return cellMenu;
        }
    }
}

namespace DevExpress.XtraScheduler.Commands
{
    /// <summary>What a scheduler menu item does on its control.</summary>
    internal abstract class SchedulerCommand
    {
        protected SchedulerCommand(SchedulerControl control)
        {
            Control = control;
        }

        protected SchedulerControl Control { get; private set; }

        public abstract void Execute();
    }

    internal class NewAppointmentCommand : SchedulerCommand
    {
        private readonly bool _allDay;
        private readonly bool _recurring;

        public NewAppointmentCommand(SchedulerControl control, bool allDay, bool recurring)
            : base(control)
        {
            _allDay = allDay;
            _recurring = recurring;
        }

        public override void Execute()
        {
            Control.CreateNewAppointment(_allDay, _recurring);
        }
    }

    internal class EditAppointmentCommand : SchedulerCommand
    {
        private readonly Appointment _appointment;

        public EditAppointmentCommand(SchedulerControl control, Appointment appointment)
            : base(control)
        {
            _appointment = appointment;
        }

        public override void Execute()
        {
            Control.ShowEditAppointmentForm(_appointment);
        }
    }

    internal class RestoreOccurrenceCommand : SchedulerCommand
    {
        private readonly Appointment _appointment;

        public RestoreOccurrenceCommand(SchedulerControl control, Appointment appointment)
            : base(control)
        {
            _appointment = appointment;
        }

        public override void Execute()
        {
            _appointment.RestoreOccurrence();
            Control.Invalidate();
        }
    }

    internal class SetLabelCommand : SchedulerCommand
    {
        private readonly Appointment _appointment;
        private readonly int _labelId;

        public SetLabelCommand(SchedulerControl control, Appointment appointment, int labelId)
            : base(control)
        {
            _appointment = appointment;
            _labelId = labelId;
        }

        public override void Execute()
        {
            _appointment.LabelId = _labelId;
            Control.Invalidate();
        }
    }

    internal class DeleteAppointmentCommand : SchedulerCommand
    {
        private readonly Appointment _appointment;

        public DeleteAppointmentCommand(SchedulerControl control, Appointment appointment)
            : base(control)
        {
            _appointment = appointment;
        }

        public override void Execute()
        {
            Control.DeleteAppointment(_appointment);
        }
    }

    internal class GotoTodayCommand : SchedulerCommand
    {
        public GotoTodayCommand(SchedulerControl control)
            : base(control)
        {
        }

        public override void Execute()
        {
            Control.GoToToday();
        }
    }

    internal class GotoDateCommand : SchedulerCommand
    {
        public GotoDateCommand(SchedulerControl control)
            : base(control)
        {
        }

        public override void Execute()
        {
            Control.ShowGotoDateForm();
        }
    }

    internal class SwitchViewCommand : SchedulerCommand
    {
        private readonly SchedulerViewType _viewType;

        public SwitchViewCommand(SchedulerControl control, SchedulerViewType viewType)
            : base(control)
        {
            _viewType = viewType;
        }

        public override void Execute()
        {
            Control.ActiveViewType = _viewType;
        }
    }
}
