/*
 * Checks how TaskUtils saves and loads ScriptEvent tasks, both on the data server and in files.
 * Task builds the sample task, and AssertSame compares the fields that must survive a round trip,
 * with locators compared by path. On the data server the item must already exist: saving replaces
 * its content and makes it a script-task item, while an unknown path is neither saved nor created.
 * SaveAndLoad round-trips a task through a single file to check the settings each run mode uses.
 */
using System;
using System.IO;
using System.Linq;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Script.RunRequests;
using Xunit;

namespace Daltemex.Script.Dialogs.Tests
{
    /// <summary>TaskUtils: what the task window saves and loads, on the data server and on disk.</summary>
    public sealed class TaskStorageTests : IDisposable
    {
        /// <summary>
        /// The item the data-server test saves over. This constant hides System.IO.Path, which is
        /// why file paths spell out System.IO.Path.
        /// </summary>
        private const string Path = "||Data|Tasks|Lobby refresh";
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        /// <summary>A connection of a running local server (the Studio's), once it found the data server reachable.</summary>
        private BackboneConnection StartStudio()
        {
            // Polls until the local server reports the data server connected, reading the flag
            // inside _Fixture.On.
            var connection = _Fixture.Connect(Guid.NewGuid(), "Studio", new Version(1, 0));
            DataServerFixture.WaitFor(() => _Fixture.On(() => connection.LocalServer.IsDataServerConnected));
            return connection;
        }

        private static ScriptEvent Task()
        {
            // Player-manager mode with one watched locator and two ignored values, all checked by
            // AssertSame after a round trip.
            var task = new ScriptEvent { ScriptName = "||Data|Scripts|Refresh", RunMode = ScriptRunMode.PlayerManager, IsActive = false, ModifiedBy = "editor" };
            task.WatchedLocators.Add("||Data|Sources|DataPipe|Sheet 1!A1");
            task.IgnoreValues.Add("0");
            task.IgnoreValues.Add("n/a");
            return task;
        }

        private static void AssertSame(ScriptEvent expected, ScriptEvent actual)
        {
            Assert.Equal(expected.ScriptName, actual.ScriptName);
            Assert.Equal(expected.RunMode, actual.RunMode);
            Assert.Equal(expected.IsActive, actual.IsActive);
            Assert.Equal(expected.ModifiedBy, actual.ModifiedBy);
            // Loaded locators are new objects, so they are compared by path.
            Assert.Equal(expected.WatchedLocators.Select(l => l.Path), actual.WatchedLocators.Select(l => l.Path));
            Assert.Equal(expected.IgnoreValues, actual.IgnoreValues);
        }

        [Fact]
        public void ATaskIsSavedOverItsDataServerItem_AndLoadedBackWhole_ButNoItemIsMadeForIt()
        {
            var studio = StartStudio();
            _Fixture.On(() =>
            {
                var folder = studio.EnsureFullPath("||Data|Tasks");
                // The rights the data server gives; the stand-in gives none, so they are granted as the permission
                // manager grants them.
                Daltemex.Controls.BackboneDataPermissions.ApplyAllPermissions(folder);
                // The item must exist before saving: it starts as a string item whose content the
                // save replaces.
                studio.AppendPublishItem(folder, new BackboneDataItem("Lobby refresh", "<ScriptEvent />", BackboneDataType.StringDataType));
            });

            Assert.True(_Fixture.On(() => TaskUtils.SaveTaskData(Path, studio, Task())));

            var other = _Fixture.Connect();
            // Another connection waits until its copy of the item holds the saved content,
            // recognised by the script name.
            DataServerFixture.WaitFor(() => _Fixture.On(() => ((string)other[Path].Value).Contains("Refresh")));
            string data = null;
            Assert.True(_Fixture.On(() => TaskUtils.LoadTask(other, Path, out data)));
            AssertSame(Task(), ScriptEventProcessor.GetScriptTask(Path, data));
            // Saving also changes the item's data type to a script task.
            Assert.Equal(BackboneDataType.ScriptTaskDataType, _Fixture.On(() => ((BackboneDataItem)other[Path]).DataType));

            // Unknown paths fail in both directions, leave data null, and create no item.
            Assert.False(_Fixture.On(() => TaskUtils.SaveTaskData("||Data|Tasks|Unknown", studio, Task())));
            Assert.False(_Fixture.On(() => TaskUtils.LoadTask(other, "||Data|Tasks|Unknown", out data)));
            Assert.Null(data);
            Assert.False(_Fixture.On(() => studio.ResolvePointer("||Data|Tasks|Unknown", false, false).IsValid));
        }

        [Fact]
        public void ATaskIsSavedToAFile_AndLoadedBack_AndAMissingFileLoadsNothing()
        {
            var file = System.IO.Path.Combine(_Fixture.Folder, "Lobby refresh.task");
            // Returns true on success; the file is read back whole below.
            Assert.True(TaskUtils.SaveTaskDataToFileSystem(file, Task()));

            string data;
            Assert.True(TaskUtils.LoadTaskDataFromFileSystem(file, out data));
            AssertSame(Task(), ScriptEventProcessor.GetScriptTask(file, data));

            // A missing file gives false and null data, and saving into a folder that does not
            // exist gives false.
            Assert.False(TaskUtils.LoadTaskDataFromFileSystem(System.IO.Path.Combine(_Fixture.Folder, "none.task"), out data));
            Assert.Null(data);
            Assert.False(TaskUtils.SaveTaskDataToFileSystem(System.IO.Path.Combine(_Fixture.Folder, "no such folder", "x.task"), Task()));
        }

        private ScriptEvent SaveAndLoad(ScriptEvent task)
        {
            // Every call overwrites the same file.
            var file = System.IO.Path.Combine(_Fixture.Folder, "Saved.task");
            Assert.True(TaskUtils.SaveTaskDataToFileSystem(file, task));
            string data;
            Assert.True(TaskUtils.LoadTaskDataFromFileSystem(file, out data));
            return ScriptEventProcessor.GetScriptTask(file, data);
        }

        [Fact]
        public void ASavedTaskKeepsTheSettingsItsRunModeUses()
        {
            // Each run mode keeps the settings it uses: value change keeps locators, timed keeps
            // AllDay and Interval, and the combined mode keeps both.
            var watch = new ScriptEvent { ScriptName = "||Data|Scripts|Refresh", RunMode = ScriptRunMode.ValueChange };
            watch.WatchedLocators.Add("||Data|Sources|DataPipe|Sheet 1!A1");
            Assert.Equal(new[] { "||Data|Sources|DataPipe|Sheet 1!A1" }, SaveAndLoad(watch).WatchedLocators.Select(l => l.Path));

            var timed = new ScriptEvent { ScriptName = "||Data|Scripts|Refresh", RunMode = ScriptRunMode.Timed };
            timed.TimedSettings.AllDay = false;
            timed.TimedSettings.Interval = 5000;
            var savedTimed = SaveAndLoad(timed);
            Assert.False(savedTimed.TimedSettings.AllDay);
            Assert.Equal(5000, savedTimed.TimedSettings.Interval);

            var both = new ScriptEvent { ScriptName = "||Data|Scripts|Refresh", RunMode = ScriptRunMode.ValueChangeAndTimed };
            both.WatchedLocators.Add("||Data|Sources|DataPipe|Sheet 1!A1");
            both.TimedSettings.Interval = 5000;
            var savedBoth = SaveAndLoad(both);
            Assert.Equal(new[] { "||Data|Sources|DataPipe|Sheet 1!A1" }, savedBoth.WatchedLocators.Select(l => l.Path));
            Assert.Equal(5000, savedBoth.TimedSettings.Interval);
        }
    }
}
