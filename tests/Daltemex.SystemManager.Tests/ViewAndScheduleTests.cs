/*
 * Covers two configuration helpers with no data server: SystemViewUpgradeHelper, which rewrites
 * saved system-view XML in place according to its Version attribute, and the transmission-schedule
 * factories that convert between a saved schedule and an hour-by-hour editor model. Views older
 * than the current layout get a column inserted and the others renumbered, while current or
 * later-major views keep their columns and a view without a version is refused. The schedule fact
 * disables hours in the editor, saves and reparses the schedule, and checks both the intervals and
 * the hours on reopening.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Daltemex.Configuration;
using Xunit;

namespace Daltemex.SystemManager.Tests
{
    /// <summary>Saved system views brought to this version as they are opened, and transmission schedules edited hour by hour.</summary>
    public sealed class ViewAndScheduleTests
    {
        [Fact]
        public void AnOlderSystemView_GetsTheConnectedColumnFirst_AndItsColumnsRenumbered()
        {
            var view = XElement.Parse("<SystemView Version=\"6.8.0.1\"><Columns><column name=\"0\" columnIndex=\"0\" /><column name=\"3\" columnIndex=\"1\" /></Columns></SystemView>");

            Assert.True(SystemViewUpgradeHelper.TryUpgrade(view));

            var columns = view.Element("Columns").Elements("column").ToList();
            // A column named "1" is added after "0" and the old name 3 shifts to 4; columnIndex is
            // renumbered 0, 1, 2 in document order.
            Assert.Equal(new[] { "0", "1", "4" }, columns.Select(c => (string)c.Attribute("name")));
            Assert.Equal(new[] { "0", "1", "2" }, columns.Select(c => (string)c.Attribute("columnIndex")));
        }

        [Fact]
        public void ACurrentSystemView_IsLeftAsItIs_AndOneWithoutVersionIsNotUpgraded()
        {
            var current = XElement.Parse("<SystemView Version=\"6.9.5000.0\"><Columns><column name=\"2\" columnIndex=\"0\" /></Columns></SystemView>");
            // A current view still counts as upgraded (true) but its columns stay as they were.
            Assert.True(SystemViewUpgradeHelper.TryUpgrade(current));
            Assert.Equal("2", (string)current.Element("Columns").Element("column").Attribute("name"));

            // Without a Version attribute the upgrade returns false.
            Assert.False(SystemViewUpgradeHelper.TryUpgrade(XElement.Parse("<SystemView><Columns /></SystemView>")));
        }

        [Fact]
        public void ASystemViewOfALaterMajorRelease_IsLeftAsItIs()
        {
            var view = XElement.Parse("<SystemView Version=\"7.0.100.0\"><Columns><column name=\"0\" columnIndex=\"0\" /><column name=\"3\" columnIndex=\"1\" /></Columns></SystemView>");

            // A later major release also returns true with its columns untouched.
            Assert.True(SystemViewUpgradeHelper.TryUpgrade(view));

            var columns = view.Element("Columns").Elements("column").ToList();
            Assert.Equal(new[] { "0", "3" }, columns.Select(c => (string)c.Attribute("name")));
            Assert.Equal(new[] { "0", "1" }, columns.Select(c => (string)c.Attribute("columnIndex")));
        }

        [Fact]
        public void HoursDisabledInTheEditor_AreThoseTheSavedScheduleStopsTransmissionIn()
        {
            var schedule = TransmissionScheduleFactory.CreateDefaultTransmissionSchedule();
            var model = TransmissionScheduleViewModelFactory.Create(schedule, true);
            var hours = model.SubModel.DataSourceItems;
            // Seven days of 24 hours each, all enabled in the default schedule.
            Assert.Equal(7 * 24, hours.Count);
            Assert.True(hours.All(h => h.IsEnabled));
            // Day d (from 1, Monday first) holds the entries (d - 1) * 24 to d * 24 - 1, as the editor's day selection reads them.
            Assert.Equal(DayOfWeek.Tuesday, hours[24 + 5].Day);
            Assert.Equal(5, hours[24 + 5].Hour);
            // Sunday is the seventh day, so its entries start at 6 * 24 = 144.
            Assert.Equal(DayOfWeek.Sunday, hours[6 * 24].Day);
            // Disables all of Sunday and hours 0 to 5 of every other day.
            foreach (var hour in hours.Where(h => h.Day == DayOfWeek.Sunday || h.Hour < 6))
            {
                hour.IsEnabled = false;
            }

            TransmissionScheduleViewModelFactory.UpdateModelFromViewModel(model, schedule);
            // Writes the editor back into the schedule, then reparses its string form, so the
            // check covers a full save and load.
            var saved = TransmissionScheduleFactory.Create(TransmissionScheduleFactory.GetString(schedule));

            Assert.Empty(saved.GetWeekdayIntervals(DayOfWeek.Sunday).EnabledIntervals);
            var monday = saved.GetWeekdayIntervals(DayOfWeek.Monday).EnabledIntervals.Single();
            Assert.Equal(TimeSpan.FromHours(6), monday.StartTime);
            // Monday keeps one interval from 06:00; the last enabled hour ends it at 23:59, not
            // 24:00.
            Assert.Equal(new TimeSpan(23, 59, 0), monday.EndTime);
            var reopened = TransmissionScheduleViewModelFactory.Create(saved, true).SubModel.DataSourceItems;
            // Reopening the saved schedule gives the same enabled hours in the same order.
            Assert.Equal(hours.Select(h => h.IsEnabled), reopened.Select(h => h.IsEnabled));
        }
    }
}
