using System;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraScheduler;
using Daltemex.Schedule.Properties;

namespace Daltemex.Schedule
{
    /// <summary>
    /// Tells the user that an item would overlap items already scheduled; the callers then leave the item out of the
    /// schedule (the scheduler forbids conflicts).
    /// </summary>
    public static class ConflictManager
    {
        /// <summary>
        /// Shows the scheduled items the appointment conflicts with (subject and start of each) and returns true; with
        /// no conflicts nothing is shown and false is returned.
        /// </summary>
        public static bool InformUserOfPossibleConflicts(AppointmentBaseCollection conflicts, Appointment apt)
        {
            if (conflicts == null || conflicts.Count == 0)
            {
                return false;
            }

            var message = new StringBuilder(Resources.ThisItemConflictsWithAnotherScheduledItem);
            message.AppendLine();
            foreach (Appointment conflict in conflicts)
            {
                message.AppendLine();
                message.AppendFormat(Resources.ConflictDate, conflict.Subject, conflict.Start);
            }

            MessageBox.Show(message.ToString(), Resources.ScheduleConflict, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return true;
        }
    }
}
