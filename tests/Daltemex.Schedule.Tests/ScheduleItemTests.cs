/*
 * Exercises the schedule module's Windows Forms parts against a SchedulerControl bound to a
 * storage with the module's custom fields. These are the item form's controller, the conflict
 * message, bold days in the date navigator (measured by counting dark pixels), default item
 * folders and the forms' resources. Appointments are added through Add, and each test starts with
 * a fresh storage and control, since xUnit builds a new instance per test.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Daltemex.Data;
using DevExpress.XtraScheduler;
using Xunit;

namespace Daltemex.Schedule.Tests
{
    /// <summary>
    /// 058's Windows Forms pieces that do not hold the WPF main form, over the DevExpress stand-in: the item form's
    /// controller, the conflict notice, the calendar pane's navigator, the default item paths and the forms' resources.
    /// </summary>
    public sealed class ScheduleItemTests : IDisposable
    {
        /// <summary>
        /// Built with the same custom fields the module saves, so the item controller can read
        /// ItemGuid and ItemType.
        /// </summary>
        private readonly SchedulerStorage _Storage = ScheduleDataServerTests.NewScheduleStorage();
        private readonly SchedulerControl _Scheduler = new SchedulerControl();

        public ScheduleItemTests()
        {
            // Bound before any appointment is added, so the controller and navigator see every
            // item the tests add.
            _Scheduler.Storage = _Storage;
        }

        public void Dispose()
        {
            _Scheduler.Dispose();
        }

        /// <summary>
        /// Adds a plain appointment to the storage and returns it, so a test can set its custom
        /// fields afterwards.
        /// </summary>
        private Appointment Add(DateTime start, TimeSpan duration, string subject)
        {
            var appointment = _Storage.CreateAppointment(AppointmentType.Normal);
            appointment.Start = start;
            appointment.End = start + duration;
            appointment.Subject = subject;
            _Storage.Appointments.Items.Add(appointment);
            return appointment;
        }

        [Fact]
        public void ItemForm_AppliesTheChosenItem_AndOnlyANewItemCountsAsAChange()
        {
            var appointment = Add(new DateTime(2030, 1, 7, 9, 0, 0), TimeSpan.FromHours(1), "morning");
            appointment.CustomFields["ItemGuid"] = "first";
            appointment.CustomFields["ItemType"] = (int)ModuleCommon.ScheduledType.Playlist;

            // The controller works on an edited copy. The appointment itself changes only when
            // ApplyChanges runs.
            var controller = new CustomAppointmentFormController(_Scheduler, appointment);
            Assert.Equal("first", controller.EditedCopyItemGuid);
            // Playlist reads as 0.
            Assert.Equal(0, controller.EditedCopyItemType);

            controller.EditedCopyItemType = (int)ModuleCommon.ScheduledType.Layout;
            // Changing only the item type is not reported as a change.
            Assert.False(controller.IsAppointmentChanged());
            controller.EditedCopyItemGuid = "second";
            Assert.True(controller.IsAppointmentChanged());

            controller.ApplyChanges();
            Assert.Equal("second", appointment.CustomFields["ItemGuid"]);
            // Layout, as written by the controller, reads back as 1.
            Assert.Equal(1, appointment.CustomFields["ItemType"]);
        }

        [Fact]
        public void ItemWithoutAnItem_IsEditedAsALayoutWithAnEmptyId()
        {
            var appointment = Add(new DateTime(2030, 1, 7, 9, 0, 0), TimeSpan.FromHours(1), "untyped");

            var controller = new CustomAppointmentFormController(_Scheduler, appointment);
            // An appointment with no custom fields is edited with an empty id and the Layout type.
            // ApplyChanges then writes both into the appointment.
            Assert.Equal(string.Empty, controller.EditedCopyItemGuid);
            Assert.Equal((int)ModuleCommon.ScheduledType.Layout, controller.EditedCopyItemType);

            controller.ApplyChanges();
            Assert.Equal(string.Empty, appointment.CustomFields["ItemGuid"]);
            Assert.Equal(1, appointment.CustomFields["ItemType"]);
        }

        [Fact]
        public void DefaultItemFolders_PlaylistsAndLayoutsHaveTheirOwn_EverythingElseTheImages()
        {
            // Only Playlist and Layout have folders of their own. File, Gallery, Command and
            // Unknown all fall back to the image folder.
            Assert.Equal(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Playlist), ModuleCommon.GetDefaultPath(ModuleCommon.ScheduledType.Playlist));
            Assert.Equal(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Layout), ModuleCommon.GetDefaultPath(ModuleCommon.ScheduledType.Layout));
            var images = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Image);
            foreach (var type in new[] { ModuleCommon.ScheduledType.File, ModuleCommon.ScheduledType.Gallery, ModuleCommon.ScheduledType.Command, ModuleCommon.ScheduledType.Unknown })
            {
                Assert.Equal(images, ModuleCommon.GetDefaultPath(type));
            }
        }

        [Fact]
        public void Conflict_IsShownToTheUserAndRefused_NoConflictPassesSilently()
        {
            // Booked from 9:00 to 10:00. The overlapping item shares 9:30 to 10:00; the later one
            // starts exactly at 10:00, which is asserted to be no conflict.
            Add(new DateTime(2030, 1, 7, 9, 0, 0), TimeSpan.FromHours(1), "booked");
            // Neither candidate is added to the storage, so the calculator compares each only with
            // the booked item.
            var overlapping = _Storage.CreateAppointment(AppointmentType.Normal);
            overlapping.Start = new DateTime(2030, 1, 7, 9, 30, 0);
            overlapping.End = overlapping.Start.AddHours(1);
            var later = _Storage.CreateAppointment(AppointmentType.Normal);
            later.Start = new DateTime(2030, 1, 7, 10, 0, 0);
            later.End = later.Start.AddHours(1);
            var calculator = new AppointmentConflictsCalculator(_Storage.Appointments.Items);

            var shown = new System.Collections.Generic.List<string>();
            // InformUserOfPossibleConflicts shows a modal window, and its message loop also runs
            // this Windows Forms timer. Every 200 ms the timer records the titles of open forms
            // and closes them, which lets the call return.
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        shown.Add(form.Text);
                        form.Close();
                    }
                };
                timer.Start();
                // No conflict gives false and shows no window.
                Assert.False(ConflictManager.InformUserOfPossibleConflicts(calculator.CalculateConflicts(later, new TimeInterval(later.Start, later.End)), later));
                Assert.Empty(shown);
                Assert.True(ConflictManager.InformUserOfPossibleConflicts(calculator.CalculateConflicts(overlapping, new TimeInterval(overlapping.Start, overlapping.End)), overlapping));
            }
            // Exactly one window appeared, for the overlapping item.
            Assert.Equal(new[] { "Schedule Conflict" }, shown);
        }

        [Fact]
        public void CalendarPane_DrawsTheDaysThatHoldItemsInBold()
        {
            // The first of the current month. Its first seven days must be drawn, or DarkPixels
            // finds no cell for them.
            var first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            using (var navigator = new CustomDateNavigator { Size = new Size(280, 280), SchedulerControl = _Scheduler, BackColor = Color.White, ForeColor = Color.Black })
            {
                var cells = new System.Collections.Generic.Dictionary<DateTime, Rectangle>();
                // Records each day cell's bounds as it is drawn, so the cells are known once
                // DarkPixels has rendered the control.
                navigator.CustomDrawDayNumberCell += (s, e) => cells[e.Date] = e.Bounds;
                navigator.Selection.Clear();
                // Counted before any item exists, as the baseline for each day.
                var plain = DarkPixels(navigator, cells, first);
                // From the 3rd at 22:00 to the 5th at 01:00: the 3rd, 4th and 5th hold it.
                Add(first.AddDays(2).AddHours(22), TimeSpan.FromHours(27), "across");
                var marked = DarkPixels(navigator, cells, first);

                // Indices 2 to 4 are the 3rd to the 5th. Bold numbers add dark pixels there, and
                // every other day must render exactly as before.
                for (int day = 0; day < 7; day++)
                {
                    if (day >= 2 && day <= 4)
                    {
                        Assert.True(marked[day] > plain[day], "day " + (day + 1) + " is not bold");
                    }
                    else
                    {
                        Assert.Equal(plain[day], marked[day]);
                    }
                }
            }
        }

        /// <summary>The count of dark pixels in the cells of the week from <paramref name="first"/>.</summary>
        private static int[] DarkPixels(Control navigator, System.Collections.Generic.Dictionary<DateTime, Rectangle> cells, DateTime first)
        {
            // Renders the whole control into a bitmap, which also fills cells through the drawing
            // event. It then counts, per day, the pixels inside that day's cell whose brightness
            // is below 0.5. Right and Bottom are exclusive, so neighbouring cells are not counted
            // twice.
            var counts = new int[7];
            using (var bitmap = new Bitmap(navigator.Width, navigator.Height))
            {
                navigator.DrawToBitmap(bitmap, new Rectangle(0, 0, navigator.Width, navigator.Height));
                for (int day = 0; day < 7; day++)
                {
                    var cell = cells[first.AddDays(day)];
                    for (int x = cell.Left; x < cell.Right; x++)
                    {
                        for (int y = cell.Top; y < cell.Bottom; y++)
                        {
                            // Brightness runs from 0 for black text to 1 for the white background
                            // set on the navigator.
                            if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f)
                            {
                                counts[day]++;
                            }
                        }
                    }
                }
            }
            return counts;
        }

        [Fact]
        public void FormResources_HoldEveryValueTheFormsRead()
        {
            var assembly = typeof(ModuleCommon).Assembly;
            foreach (var form in new[] { "FrmSchedule", "frmSchedItem" })
            {
                // Each form's resources are named by namespace and form name. The set is created
                // if needed and falls back to parent cultures.
                var resources = new ResourceManager("Daltemex.Schedule." + form, assembly);
                var set = resources.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, true);
                foreach (DictionaryEntry entry in set)
                {
                    // Every entry must deserialize to a value.
                    Assert.NotNull(entry.Value);
                }
            }
            var itemForm = new ResourceManager("Daltemex.Schedule.frmSchedItem", assembly);
            Assert.IsType<Color>(itemForm.GetObject("recWeekly.Appearance.BackColor"));
            // The image streams must deserialize into lists of 3 and 6 images.
            var images = new ImageList { ImageStream = (ImageListStreamer)itemForm.GetObject("images.ImageStream") };
            Assert.Equal(3, images.Images.Count);
            var scheduleImages = new ImageList { ImageStream = (ImageListStreamer)new ResourceManager("Daltemex.Schedule.FrmSchedule", assembly).GetObject("imageList1.ImageStream") };
            Assert.Equal(6, scheduleImages.Images.Count);
        }
    }
}
