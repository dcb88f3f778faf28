/*
 * Publishes a schedule to the data server and opens it again the way the schedule module's main
 * form does. The appointments of a storage are written to XML and published as a schedule item
 * through one connection. A second connection reads that item back through the IsLatest completion
 * event, and the XML is loaded into a fresh storage to check that the recurrence still expands.
 * Calls on a connection are made inside _Fixture.On. NewScheduleStorage is shared with
 * ScheduleItemTests, so both work with the same custom fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Daltemex.Data;
using Daltemex.Data.Tests;
using DevExpress.XtraScheduler;
using Xunit;

namespace Daltemex.Schedule.Tests
{
    /// <summary>
    /// The data-server side of 058's schedule save (SaveAsCalendar, SaveCalendar) and open (LoadSelectedSchedule,
    /// IsLatest, LoadSchedule), made the way MainForm makes its calls: MainForm itself is a WPF control, which Mono
    /// cannot load.
    /// </summary>
    public sealed class ScheduleDataServerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own data server,
        /// released by Dispose.
        /// </summary>
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        /// <summary>A storage set up as FrmSchedule sets up its own.</summary>
        internal static SchedulerStorage NewScheduleStorage()
        {
            var storage = new SchedulerStorage();
            // The opened copy is built with these same mappings, which is what lets ItemGuid and
            // ItemType be read back after ReadXml.
            storage.Appointments.CustomFieldMappings.Add(new AppointmentCustomFieldMapping("AppointmentGuid", "AppointmentGuid", FieldValueType.String));
            storage.Appointments.CustomFieldMappings.Add(new AppointmentCustomFieldMapping("ItemGuid", "ItemGuid", FieldValueType.String));
            storage.Appointments.CustomFieldMappings.Add(new AppointmentCustomFieldMapping("ItemType", "ItemType", FieldValueType.Integer));
            return storage;
        }

        [Fact]
        public void ScheduleSavedToTheDataServer_OpensAgainWithItsRecurringItem()
        {
            var monday = new DateTime(2030, 1, 7, 9, 0, 0);
            var storage = NewScheduleStorage();
            var series = storage.CreateAppointment(AppointmentType.Pattern);
            series.Start = monday;
            series.End = monday.AddHours(1);
            series.Description = "||Data|Content|Playlists|Morning";
            series.CustomFields["ItemGuid"] = "4e1c";
            // Read back below as 0, the value Playlist casts to.
            series.CustomFields["ItemType"] = (int)ModuleCommon.ScheduledType.Playlist;
            series.RecurrenceInfo.Start = monday;
            series.RecurrenceInfo.Type = RecurrenceType.Weekly;
            // Mondays and Wednesdays from Monday 7 January, four occurrences: the 7th, 9th, 14th
            // and 16th.
            series.RecurrenceInfo.WeekDays = WeekDays.Monday | WeekDays.Wednesday;
            series.RecurrenceInfo.Range = RecurrenceRange.OccurrenceCount;
            series.RecurrenceInfo.OccurrenceCount = 4;
            storage.Appointments.Items.Add(series);
            var stream = new MemoryStream();
            // Only the pattern is written. Occurrences are produced again from its recurrence info
            // when the storage is queried.
            storage.Appointments.Items.WriteXml(stream);
            var xmlData = Encoding.UTF8.GetString(stream.ToArray());

            var writer = _Fixture.Connect();
            var folder = _Fixture.On(() => writer.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.SchedulePath)));
            // Appending is checked first; the connection refuses folders it may not append to.
            Assert.True(writer.CanAppendPublish(folder));
            _Fixture.On(() =>
            {
                var newItem = new BackboneDataItem("Week", xmlData, BackboneDataType.ScheduleDataType);
                newItem.SystemMetadata.Add("Extension", new MetaDataField("Extension", "sched"));
                writer.AppendPublishItem(folder, newItem);
                // The appended item is sent to the server only when the folder is published.
                writer.PublishFolder(folder);
            });
            // The item's path is its folder's path plus '|' and its name.
            var path = folder.FullPath + "|Week";

            // A second connection, so the item is read from the server rather than from the
            // writer's local copy.
            var reader = _Fixture.Connect();
            var latest = new ManualResetEvent(false);
            BackboneDataItem opened = null;
            _Fixture.On(() =>
            {
                // Subscribed before IsLatest is called, so a quick completion is not missed.
                // opened stays null if UserState is not an item.
                reader.IsLatestQueryCompleted += (s, e) => { opened = e.UserState as BackboneDataItem; latest.Set(); };
                var pointer = reader.ResolvePointer(path, false, true);
                reader.IsLatest(reader[pointer], reader[pointer]);
            });
            // A bounded wait fails the test instead of hanging it if the query never completes.
            Assert.True(latest.WaitOne(TimeSpan.FromSeconds(20)));
            Assert.Equal(BackboneDataType.ScheduleDataType, opened.DataType);
            Assert.Equal("sched", opened.SystemMetadata["Extension"].Value.ToString());

            var openedStorage = NewScheduleStorage();
            openedStorage.Appointments.Items.ReadXml(new MemoryStream(Encoding.UTF8.GetBytes(opened.Value.ToString())));
            // Fourteen days from the 7th run to the 20th, so all four occurrences fall in the
            // range.
            var occurrences = openedStorage.GetAppointments(monday.Date, monday.Date.AddDays(14));
            Assert.Equal(new[] { 7, 9, 14, 16 }, occurrences.Select(a => a.Start.Day).ToArray());
            Assert.All(occurrences, a => Assert.Equal("4e1c", a.CustomFields["ItemGuid"]));
            // The item type survives as the integer 0 on every occurrence, not just on the
            // pattern.
            Assert.All(occurrences, a => Assert.Equal(0, a.CustomFields["ItemType"]));
        }

        [Fact]
        public void NewItems_GoOnlyIntoFoldersOfTheConnectedServer()
        {
            var connection = _Fixture.Connect();
            var data = _Fixture.On(() => connection.Root.FindChild("Data"));
            Assert.True(connection.CanAppendPublish(data));
            Assert.False(connection.CanAppendPublish(new BackboneDataFolder("Elsewhere")));
            Assert.False(connection.CanAppendPublish(null));

            connection.Disconnect();
            DataServerFixture.WaitFor(() => !connection.IsConnected);
            // Once disconnected, even the folder accepted above is refused.
            Assert.False(connection.CanAppendPublish(data));
        }
    }
}
