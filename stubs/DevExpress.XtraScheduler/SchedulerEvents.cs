// Stand-in for the DevExpress scheduler's event arguments (DevExpress.XtraScheduler and its Drawing
// namespace) as part 058 handles them: view changes, conflicts, the edit, delete-series and go-to-date
// forms, appointment images, custom drawing and the popup menu. Written from that caller.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraScheduler.Drawing;

namespace DevExpress.XtraScheduler
{
    public enum RecurrentAppointmentAction
    {
        Cancel,
        Occurrence,
        Series
    }

    public class ActiveViewChangingEventArgs : EventArgs
    {
        public ActiveViewChangingEventArgs(SchedulerViewBase newView)
        {
            NewView = newView;
        }

        public SchedulerViewBase NewView { get; private set; }

        public bool Cancel { get; set; }
    }

    public delegate void ActiveViewChangingEventHandler(object sender, ActiveViewChangingEventArgs e);

    public class AppointmentConflictEventArgs : EventArgs
    {
        public AppointmentConflictEventArgs(AppointmentBaseCollection conflicts)
        {
            Conflicts = conflicts;
            Allow = conflicts.Count == 0;
        }

        public AppointmentBaseCollection Conflicts { get; private set; }

        public bool Allow { get; set; }
    }

    public delegate void AppointmentConflictEventHandler(object sender, AppointmentConflictEventArgs e);

    public class AppointmentFormEventArgs : EventArgs
    {
        public AppointmentFormEventArgs(Appointment appointment)
        {
            Appointment = appointment;
        }

        public Appointment Appointment { get; private set; }

        /// <summary>
        /// In this stub Handled is read only when deleting a recurrent appointment or going to a
        /// date, never for the edit form; in DevExpress, leaving it false lets the control show its
        /// own form.
        /// </summary>
        public bool Handled { get; set; }

        public DialogResult DialogResult { get; set; }
    }

    public delegate void AppointmentFormEventHandler(object sender, AppointmentFormEventArgs e);

    public class DeleteRecurrentAppointmentFormEventArgs : AppointmentFormEventArgs
    {
        public DeleteRecurrentAppointmentFormEventArgs(Appointment appointment)
            : base(appointment)
        {
            QueryResult = RecurrentAppointmentAction.Occurrence;
        }

        /// <summary>What to delete: the occurrence, the whole series, or nothing.</summary>
        public RecurrentAppointmentAction QueryResult { get; set; }
    }

    public delegate void DeleteRecurrentAppointmentFormEventHandler(object sender, DeleteRecurrentAppointmentFormEventArgs e);

    public class GotoDateFormEventArgs : EventArgs
    {
        public GotoDateFormEventArgs(DateTime date, SchedulerViewType viewType)
        {
            Date = date;
            SchedulerViewType = viewType;
        }

        public DateTime Date { get; set; }

        public SchedulerViewType SchedulerViewType { get; set; }

        public bool Handled { get; set; }

        public DialogResult DialogResult { get; set; }
    }

    public delegate void GotoDateFormEventHandler(object sender, GotoDateFormEventArgs e);

    public class AppointmentImageInfo
    {
        public int ImageIndex { get; set; }
    }

    /// <summary>The images drawn on an appointment, by index into <see cref="Images"/>.</summary>
    public class AppointmentImageInfoCollection : Collection<AppointmentImageInfo>
    {
        public ImageCollection Images { get; set; }

        internal Image ImageOf(AppointmentImageInfo info)
        {
            return Images != null && info.ImageIndex >= 0 && info.ImageIndex < Images.Images.Count ? Images.Images[info.ImageIndex] : null;
        }
    }

    public class AppointmentImagesEventArgs : EventArgs
    {
        public AppointmentImagesEventArgs(Appointment appointment, AppointmentImageInfoCollection imageInfoList)
        {
            Appointment = appointment;
            ImageInfoList = imageInfoList;
        }

        public Appointment Appointment { get; private set; }

        public AppointmentImageInfoCollection ImageInfoList { get; private set; }
    }

    public delegate void AppointmentImagesEventHandler(object sender, AppointmentImagesEventArgs e);

    public class CustomDrawObjectEventArgs : EventArgs
    {
        public CustomDrawObjectEventArgs(GraphicsCache cache, Rectangle bounds, ObjectInfoArgs objectInfo)
        {
            Cache = cache;
            Bounds = bounds;
            ObjectInfo = objectInfo;
        }

        public GraphicsCache Cache { get; private set; }

        public Rectangle Bounds { get; private set; }

        public ObjectInfoArgs ObjectInfo { get; private set; }

        public bool Handled { get; set; }
    }

    public delegate void CustomDrawObjectEventHandler(object sender, CustomDrawObjectEventArgs e);

    public class PreparePopupMenuEventArgs : EventArgs
    {
        public PreparePopupMenuEventArgs(SchedulerPopupMenu menu)
        {
            Menu = menu;
        }

        public SchedulerPopupMenu Menu { get; private set; }
    }

    public delegate void PreparePopupMenuEventHandler(object sender, PreparePopupMenuEventArgs e);
}

namespace DevExpress.XtraScheduler.Drawing
{
    /// <summary>An appointment as drawn: the appointment, its text and its look.</summary>
    public class AppointmentViewInfo : ObjectInfoArgs
    {
        public AppointmentViewInfo(Appointment appointment, string displayText, AppearanceObject appearance)
        {
            Appointment = appointment;
            DisplayText = displayText;
            Appearance = appearance;
        }

        public Appointment Appointment { get; private set; }

        public string DisplayText { get; private set; }

        public AppearanceObject Appearance { get; private set; }
    }
}
