/*
 * Draws the navigator's day numbers itself, in bold for any day covered by an appointment in the
 * attached scheduler's storage. The constructor hooks the handler and builds the fonts and format
 * reused for every cell. The handler fetches the visible range's appointments, paints the
 * selection background, draws the number and marks the cell handled. With no scheduler or storage,
 * the default drawing stays in place.
 */
using DevExpress.XtraEditors.Calendar;
using DevExpress.XtraScheduler;
using System;
using System.Drawing;
using System.Linq;

namespace Daltemex.Schedule
{
    //Overrides the default Date Navigator control to highlight the day cells when there are events
    //defined for that day
    public class CustomDateNavigator : DateNavigator
    {
        private Font boldFont;
        private Font normalFont;
        private StringFormat stringFormat;
        private System.ComponentModel.IContainer components;

        public CustomDateNavigator()
        {
            base.CustomDrawDayNumberCell += MyDateNavigator_CustomDrawDayNumberCell;
            // Both fonts are copied once from the calendar appearance font, so later changes to
            // that font are not picked up here.
            normalFont = new Font(this.AppearanceCalendar.Font, FontStyle.Regular);
            boldFont = new Font(this.AppearanceCalendar.Font, FontStyle.Bold);
            // Far alignment on both axes anchors each number at the cell's bottom-right corner.
            stringFormat = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.NoClip);
            stringFormat.Alignment = StringAlignment.Far;
            stringFormat.LineAlignment = StringAlignment.Far;
        }

        private void MyDateNavigator_CustomDrawDayNumberCell(object sender, CustomDrawDayNumberCellEventArgs e)
        {
            if ((this.SchedulerControl != null) && (this.SchedulerControl.Storage != null))
            {
                // The whole visible range is queried again for every cell drawn.
                AppointmentBaseCollection appts = this.SchedulerControl.Storage.GetAppointments(this.StartDate, this.EndDate);

                if (appts != null)
                {
                    // Setting Handled below suppresses the default painting, so the selection
                    // background has to be drawn here first.
                    if (e.Selected || Selection.Contains(e.Date))
                    {
                        DevExpress.Utils.Drawing.ObjectPainter.DrawObject(e.Cache, DevExpress.Skins.SkinElementPainter.Default, e.BackgroundElementInfo);
                    }

                    Rectangle rect = e.Bounds;
                    // Days 11 to 31 get bounds one pixel wider and taller.
                    if (e.Date.Day > 10)
                    {  // width adjustment required because numbers > 10 have descenders, such as for '11'
                        rect.Width = rect.Width += 1;
                        rect.Height = rect.Height += 1;
                    }
                   
                    // A day counts if it lies between an appointment's start and end dates
                    // inclusive; 3rd 22:00 to 5th 01:00 bolds the 3rd, 4th and 5th.
                    bool hasEvent = ((appts.Count > 0) && 
                        appts.ToArray().Any<Appointment>(a => (e.Date <= a.End.Date.Date && e.Date >= a.Start.Date.Date)));

                    e.Graphics.DrawString(e.Date.Day.ToString(), hasEvent ? boldFont : normalFont,
                        new SolidBrush(e.Style.ForeColor), rect, stringFormat);
                    e.Handled = true;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
