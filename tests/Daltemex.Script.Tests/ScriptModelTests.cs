/*
 * Checks the XML models of the script engine without a server. Task XML is parsed into ScriptEvent
 * objects, including defaults and refusals. A task decorator tracks its data item. Script items
 * round-trip through XML. Manual run requests and engine settings are read, and the time-range
 * helper picks the next run window.
 */
using System;
using System.Xml;
using Daltemex.Data;
using Daltemex.Script.Decorators;
using Daltemex.Script.RunRequests;
using Daltemex.Script.Service.Settings;
using Xunit;

namespace Daltemex.Script.Tests
{
    public class ScriptModelTests
    {
        [Fact]
        public void TaskXml_ReadWithScheduleAndWatchedLocators()
        {
            // "valuechanged" is lowercase, so run-mode names are read regardless of case. The
            // whitespace-only WatchedLocator is dropped, leaving a single locator.
            var task = ScriptEventProcessor.GetScriptTask("||Data|Tasks|T",
                "<ScriptEvent><ScriptName>||Data|Scripts|S</ScriptName><RunMode>valuechanged</RunMode><IsActive>false</IsActive>" +
                "<TimedSettings Interval=\"5000\" AllDay=\"false\" StartTime=\"08:00:00\" EndTime=\"18:00:00\" Sunday=\"false\"/>" +
                "<WatchedLocators><WatchedLocator>||Data|Sheet!A1</WatchedLocator><WatchedLocator> </WatchedLocator></WatchedLocators></ScriptEvent>");

            Assert.Equal("||Data|Tasks|T", task.TaskId);
            Assert.Equal("||Data|Scripts|S", task.ScriptName);
            Assert.Equal(ScriptRunMode.ValueChanged, task.RunMode);
            Assert.False(task.IsActive);
            Assert.Equal(5000, task.TimedSettings.Interval);
            Assert.False(task.TimedSettings.AllDay);
            // StartTime "08:00:00" is read as a TimeSpan of eight hours.
            Assert.Equal(TimeSpan.FromHours(8), task.TimedSettings.StartTime);
            Assert.False(task.TimedSettings.DaysOfWeek.Sunday);
            // Only Sunday is switched off, so Monday, which has no attribute, stays allowed.
            Assert.True(task.TimedSettings.DaysOfWeek.Monday);
            Assert.Single(task.WatchedLocators);
            Assert.Equal("||Data|Sheet!A1", task.WatchedLocators[0].Path);
        }

        [Fact]
        public void TaskXml_MissingValuesKeepDefaults_BadValuesRefused()
        {
            // With only a script name given, the run mode stays Manual, the task stays active and
            // the interval stays 60000.
            var task = ScriptEventProcessor.GetScriptTask("t", "<ScriptEvent><ScriptName>||Data|S</ScriptName></ScriptEvent>");
            Assert.Equal(ScriptRunMode.Manual, task.RunMode);
            Assert.True(task.IsActive);
            Assert.Equal(60000, task.TimedSettings.Interval);

            Assert.Throws<FormatException>(() => ScriptEventProcessor.GetScriptTask("t", "<ScriptEvent><RunMode>Sometimes</RunMode></ScriptEvent>"));
            // A numeric value is refused with the same FormatException as an unknown name, so run
            // modes are accepted only by name.
            Assert.Throws<FormatException>(() => ScriptEventProcessor.GetScriptTask("t", "<ScriptEvent><RunMode>42</RunMode></ScriptEvent>"));
            Assert.Throws<FormatException>(() => ScriptEventProcessor.GetScriptTask("t", "<ScriptEvent><IsActive>maybe</IsActive></ScriptEvent>"));
            // Text that is not XML fails in the XML parser with XmlException and never reaches a
            // FormatException.
            Assert.Throws<XmlException>(() => ScriptEventProcessor.GetScriptTask("t", "not a task"));
        }

        [Fact]
        public void TaskDecorator_ParsesItsItem_KeepsStatusInMetadata_TellsDeletionMark()
        {
            var item = new BackboneDataItem("Task", "<ScriptEvent><ScriptName>||Data|S</ScriptName><RunMode>Timed</RunMode></ScriptEvent>", BackboneDataType.ScriptTaskDataType);
            var decorator = new ScriptTaskDecorator(item);
            var marked = 0;
            decorator.IsMarkedForDeletionChanged += (s, e) => marked++;

            // Setting Status writes it as text into the item's system metadata under
            // StatusMetaDataKey, as the assertion on "Running" shows.
            decorator.Status = ScriptEventStatus.Running;
            // Adding the deletion flag as "True" raises IsMarkedForDeletionChanged once, which
            // makes marked 1.
            item.SystemMetadata.Add(ScriptTaskDecorator.IsMarkedForDeletionMetaDataKey, new MetaDataField(ScriptTaskDecorator.IsMarkedForDeletionMetaDataKey, "True"));
            // Assigning a new value makes the decorator parse the XML again. Status is kept in
            // metadata, so it stays Running through the change.
            item.Value = "<ScriptEvent><ScriptName>||Data|Other</ScriptName><RunMode>Manual</RunMode></ScriptEvent>";

            Assert.Equal("Running", item.SystemMetadata[ScriptTaskDecorator.StatusMetaDataKey].Value);
            Assert.Equal(ScriptEventStatus.Running, decorator.Status);
            Assert.True(decorator.IsMarkedForDeletion);
            Assert.Equal(1, marked);
            Assert.Equal("||Data|Other", decorator.Item.ScriptName);
            Assert.Equal(ScriptRunMode.Manual, decorator.Item.RunMode);
        }

        [Fact]
        public void ScriptItemXml_RoundTrips_BareCodeIsTheScript()
        {
            // The "<" in the script must survive the round trip, so GetXml has to escape it.
            var item = new ScriptItem { Script = "x = 1 < 2", Description = "compare" };
            item.Variables.Add("String", "name", "value");

            var read = ScriptItemProcessor.GetScriptItem(ScriptItemProcessor.GetXml(item));

            Assert.Equal("x = 1 < 2", read.Script);
            Assert.Equal("compare", read.Description);
            Assert.Equal("value", read.Variables[0].Value);
            // Text that is not ScriptItem XML is taken as the script itself, while
            // IsValidScriptItemXml refuses XML with another root element.
            Assert.Equal("print('bare')", ScriptItemProcessor.GetScriptItem("print('bare')").Script);
            Assert.False(ScriptItemProcessor.IsValidScriptItemXml("<Other/>"));
        }

        [Fact]
        public void ManualRunRequestAndSettingsXml_Read()
        {
            var request = ManualRunRequestProcessor.GetManualRunRequest(
                "<ManualRunRequest><EventName>||Data|Tasks|T</EventName><RequestDateTime>2020-05-01T10:00:00Z</RequestDateTime></ManualRunRequest>");
            Assert.Equal("||Data|Tasks|T", request.EventName);
            // The request has no ChangedItemLocator element, so the property stays null.
            Assert.Null(request.ChangedItemLocator);
            // RequestDateTime is nullable. It is converted to UTC before comparing, so the local
            // time zone does not matter.
            Assert.Equal(new DateTime(2020, 5, 1, 10, 0, 0, DateTimeKind.Utc), request.RequestDateTime.Value.ToUniversalTime());

            var settings = new ScriptEngineSettings();
            var changed = 0;
            settings.IsEnabledChanged += (s, e) => changed++;
            // The unparsable "no" throws nothing and leaves LogSuccessfulRuns true. Only the
            // IsEnabled change raises an event, so changed is 1.
            ScriptEngineSettingsProcessor.LoadSettings(new BackboneDataItem("S", "<ScriptEngineSettings><IsEnabled>false</IsEnabled><LogSuccessfulRuns>no</LogSuccessfulRuns></ScriptEngineSettings>"), settings);
            Assert.False(settings.IsEnabled);
            Assert.True(settings.LogSuccessfulRuns);
            Assert.Equal(1, changed);
        }

        [Fact]
        public void NextRunTime_FindsTheNearestWindowOnAnAllowedDay()
        {
            // 3 January 2024 is a Wednesday. Both overloads are used: one with seven day flags,
            // all true, and one with a list of allowed days.
            var wednesday = new DateTime(2024, 1, 3);
            TimeSpan eight = TimeSpan.FromHours(8), five = TimeSpan.FromHours(17);

            // An overnight window not yet reached today opens at its start, not at midnight.
            Assert.Equal(wednesday.AddHours(22), TimeRangeHelper.GetNextAvailableDateTimeNext7Days(wednesday.AddHours(12), TimeSpan.FromHours(22), TimeSpan.FromHours(6), true, true, true, true, true, true, true));
            // Friday's window follows an early Wednesday off, and a Wednesday whose window has passed.
            Assert.Equal(wednesday.AddDays(2) + eight, TimeRangeHelper.GetNextAvailableDateTimeNext7Days(wednesday.AddHours(7), eight, five, new[] { DayOfWeek.Friday }));
            // At 18:00 the Wednesday window of 08:00–17:00 has closed, so the result is Friday 5
            // January at 08:00.
            Assert.Equal(wednesday.AddDays(2) + eight, TimeRangeHelper.GetNextAvailableDateTimeNext7Days(wednesday.AddHours(18), eight, five, new[] { DayOfWeek.Wednesday, DayOfWeek.Friday }));
        }
    }
}
