/*
 * Tests the Script Manager's work against an engine that another connection plays. The constructor
 * registers both applications and publishes the engine's data items, its config with the Clock
 * task active, its status, two task items and the global task list. EngineRow waits for the
 * manager's installed-applications list to show the engine's seven items, then builds the row the
 * way the module does. The tests then read the row's properties, assign tasks, send commands,
 * write config both ways, request status and sort the task list. Dispose closes the task
 * collections kept on the DataServerScriptTasks type before the server goes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Daltemex.Common;
using Daltemex.Configuration;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.IdType.IdTypeConstants;
using Daltemex.Script.RunRequests;
using Daltemex.Tasks.Common;
using Xunit;

namespace Daltemex.Script.Manager.Module.Tests
{
    /// <summary>
    /// The Script Manager's jobs on the data-server stand-in: a second connection plays the script engine (064 registers
    /// with its application Guid and publishes its name, version, location, connection state, status, task status and
    /// configuration). The module class and its views hold WPF fields and do not load on Mono; its engine rows are its
    /// MoxieFolderItem, made as the module makes them, on the installed applications' list.
    /// </summary>
    public sealed class ScriptManagerTests : IDisposable
    {
        /// <summary>
        /// The engine's application Guid, which the first test finds again as the row folder's
        /// ApplicationType.
        /// </summary>
        private static readonly Guid ScriptEngineGuid = new Guid("FAA6B876-50F1-40ec-9D90-C070E0BD5923");
        /// <summary>
        /// Clock is assigned in the engine's config and Purge is not, which the assignment and
        /// config tests rely on.
        /// </summary>
        private const string Clock = "||Data|Tasks|Clock sync";
        private const string Purge = "||Data|Tasks|Purge";

        private readonly DataServerFixture _Fixture = new DataServerFixture();
        private readonly BackboneConnection _Manager;
        private readonly BackboneConnection _Engine;
        private readonly string _ConfigPath;

        public ScriptManagerTests()
        {
            _Manager = Start(new Guid("9DB097C3-61EA-4AB3-98AF-F1B0FC208AF3"), "Script Manager");
            _Engine = Start(ScriptEngineGuid, "Script Engine");
            // The engine's config item, under the Settings child of its application folder.
            _ConfigPath = _Engine.ApplicationRemoteFolderLocator + "|Settings|Config";
            var config = new ClientConfigData { ScriptTaskExecutionEnabled = true };
            // Clock is assigned and active, so it is the only task a row assigns to the engine.
            config.AddOrModifyTask(Clock, true);
            var status = new CurrentStatusData();
            // The status reported for Clock, which the first test finds at the end of the row's
            // TaskCurrentStatus.
            status.CurrentTasksStatus.UpdateTaskStatus(Clock, "Succeeded");
            _Fixture.On(() =>
            {
                var path = _Engine.ApplicationRemoteFolderLocator;
                // Six items under Data plus Config under Settings make the seven items that
                // EngineRow waits for.
                Publish(_Engine, path + "|Data", "Name", "Engine 1");
                Publish(_Engine, path + "|Data", "Version", "8.1");
                Publish(_Engine, path + "|Data", "Location", "Lab");
                Publish(_Engine, path + "|Data", "Connected", "true");
                Publish(_Engine, path + "|Data", "Current Status", new CurrentStatusData().Value);
                Publish(_Engine, path + "|Data", "ScriptStatus", status.Value);
                Publish(_Engine, path + "|Settings", "Config", config.Value);
                var tasks = _Engine.EnsureFullPath("||Data|Tasks");
                // Clock runs on ValueChanged and Purge on Timed; the commands test depends on
                // Clock's run mode.
                _Engine.AppendPublishItem(tasks, new BackboneDataItem("Clock sync", Event("||Data|Scripts|Clock", "ValueChanged"), BackboneDataType.ScriptTaskDataType));
                _Engine.AppendPublishItem(tasks, new BackboneDataItem("Purge", Event("||Data|Scripts|Purge", "Timed"), BackboneDataType.ScriptTaskDataType));
                // The global task list names both tasks by path and name.
                Publish(_Engine, "||System|Global Defaults", "GlobalTasks",
                    "<MoxieGlobalTasks><Tasks><Task Path=\"" + Clock + "\" Name=\"Clock sync\" /><Task Path=\"" + Purge + "\" Name=\"Purge\" /></Tasks></MoxieGlobalTasks>");
            });
        }

        public void Dispose()
        {
            // The collections are reached through the DataServerScriptTasks type rather than this
            // instance, so they are closed before the server is disposed.
            _Fixture.On(DataServerScriptTasks.CloseScriptTaskCollections);
            _Fixture.Dispose();
        }

        /// <summary>
        /// An application's connection made as the module makes its own: the local server started with the application's
        /// Guid, its first data server connected once the local server is initialized.
        /// </summary>
        private BackboneConnection Start(Guid application, string name)
        {
            return _Fixture.Connect(application, name, new Version(8, 1));
        }

        private static void Publish(BackboneConnection connection, string folderPath, string name, string value)
        {
            // Makes the folder path if needed, then appends a string item to it.
            connection.AppendPublishItem(connection.EnsureFullPath(folderPath), new BackboneDataItem(name, value, BackboneDataType.StringDataType));
        }

        private static string Event(string script, string runMode)
        {
            // Every task built here is active.
            return "<ScriptEvent><ScriptName>" + script + "</ScriptName><RunMode>" + runMode + "</RunMode><IsActive>true</IsActive></ScriptEvent>";
        }

        /// <summary>The engine's row, made as the module makes it from the installed applications' list, once it read its items.</summary>
        private MoxieFolderItem EngineRow(int items = 7)
        {
            // The installed-applications list that the module reads its engine rows from.
            var applications = _Fixture.On(() => _Manager.GetDynamicList(IdTypeConstant.ApplicationStore));
            DataServerFixture.WaitFor(() => _Fixture.On(() =>
            {
                var folder = applications.DataFolders.FirstOrDefault(f => f.FullPath == _Engine.ApplicationRemoteFolderLocator);
                // The count of items across the engine folder's children; 6 when the ScriptStatus
                // item has been deleted.
                return folder != null && folder.Children.Sum(c => c.Items.Count) == items;
            }));
            // Built as the module builds it, from the list's folder for the engine.
            var row = _Fixture.On(() => new MoxieFolderItem(applications.DataFolders.First(f => f.FullPath == _Engine.ApplicationRemoteFolderLocator),
                _Manager, KnownMoxieFullTrustApps.KnownMoxieApp.ScriptEngine, 0, 10));
            // Waits until the row has read its Name item and found its config item.
            DataServerFixture.WaitFor(() => _Fixture.On(() => row.Name == "Engine 1" && row.ConfigDataItem != null));
            return row;
        }

        private ClientConfigData EngineConfig()
        {
            // Reads the config through the engine's own connection, to see what reached it.
            return _Fixture.On(() => new ClientConfigData(((BackboneDataItem)_Engine[new BackboneDataPointer(_ConfigPath)]).Value as string));
        }

        [Fact]
        public void TheScriptEngines_AreListed_WithTheirPropertiesAndTheirTasksStatus()
        {
            var row = EngineRow();

            // The module keeps the applications whose application type is the script engine's (IsFolderAScriptEngine).
            Assert.Equal(ScriptEngineGuid, _Fixture.On(() => row.Folder.SystemMetadata["ApplicationType"].Value));
            _Fixture.On(() =>
            {
                Assert.Equal("8.1", row.Version);
                Assert.Equal("Lab", row.Location);
                Assert.Equal("true", row.Connected);
                // Set to true in the engine's published config.
                Assert.True(row.ScriptTaskExecutionEnabled);
            });

            // Loads every task under ||Data|Tasks, and the wait below ends when both are read.
            _Fixture.On(() => DataServerScriptTasks.InitializeDataServerScriptTaskCollection(_Manager));
            var all = _Fixture.On(DataServerScriptTasks.AllScriptTasks);
            DataServerFixture.WaitFor(() => _Fixture.On(() => all.Count == 2 && all.All(t => t.Task != null)));
            var assigned = new ObservableCollection<ScriptTask>();
            // Only Clock is in the row's config, so only Clock is assigned.
            _Fixture.On(() => DataServerScriptTasks.UpdateItemsAssignedTasks(assigned, new List<ITaskAssignable> { row }));
            _Fixture.On(() =>
            {
                var clock = assigned.Single();
                Assert.Equal(Clock, clock.TaskPath);
                Assert.Equal(TaskActiveState.True, clock.ActiveState);
                // An engine from version 7.05 on reports its tasks' status in its ScriptStatus item.
                Assert.EndsWith(" Succeeded", clock.TaskCurrentStatus);
            });
        }

        [Fact]
        public void AnEngineFromVersion10On_ReportsItsTasksStatusInItsScriptStatusItem()
        {
            // Version 10.0 is written before the row is built.
            _Fixture.On(() => ((BackboneDataItem)_Engine[new BackboneDataPointer(_Engine.ApplicationRemoteFolderLocator + "|Data|Version")]).Value = "10.0");
            var row = EngineRow();
            DataServerFixture.WaitFor(() => _Fixture.On(() => row.Version == "10.0"));
            Assert.True(_Fixture.On(() => row.UseScriptStatus));
        }

        [Fact]
        public void AnEngineWithoutAScriptStatusItem_IsFollowedAllTheSame()
        {
            // Without ScriptStatus the engine folder holds six items, so the row is awaited at 6.
            _Fixture.On(() => _Engine.Delete(new BackboneDataPointer(_Engine.ApplicationRemoteFolderLocator + "|Data|ScriptStatus")));
            var row = EngineRow(6);

            // The item it could not find still counts, so the engine's own change is followed.
            var own = EngineConfig();
            // The engine changes its own config, and the row must follow it.
            own.ScriptTaskExecutionEnabled = false;
            _Fixture.On(() => ((BackboneDataItem)_Engine[new BackboneDataPointer(_ConfigPath)]).Value = own.Value);
            DataServerFixture.WaitFor(() => _Fixture.On(() => !row.ScriptTaskExecutionEnabled));
        }

        [Fact]
        public void TheCommands_ReachTheScriptEngine_ARunOfAValueChangedTaskWithTheChangedItem()
        {
            var received = new List<CommandReceivedEventArgs>();
            // The handler is attached before any command is sent, so none is missed.
            _Fixture.On(() => _Engine.CommandReceived += (s, e) => { lock (received) received.Add(e); });
            var row = EngineRow();
            _Fixture.On(() => DataServerScriptTasks.InitializeDataServerScriptTaskCollection(_Manager));
            var all = _Fixture.On(DataServerScriptTasks.AllScriptTasks);
            DataServerFixture.WaitFor(() => _Fixture.On(() => all.Count == 2 && all.All(t => t.Task != null)));
            var clock = _Fixture.On(() => all.Single(t => t.TaskPath == Clock));
            // Clock's ValueChanged mode is why its run command carries a changed item.
            Assert.Equal(ScriptRunMode.ValueChanged, clock.RunMode);

            _Fixture.On(() =>
            {
                row.RestartScriptEngine();
                row.PurgeScriptLogs();
                // A run with nothing to run sends nothing.
                row.RunScript(string.Empty);
                // The run command for Clock, with a cell locator as its changed item.
                row.RunScript(clock.AsXmlRunCommand("||Data|Sources|Sheet 1!A1"));
                row.DisableScriptLogPreviewing();
            });

            // Five calls, four commands: the empty run sent none.
            DataServerFixture.WaitFor(() => { lock (received) return received.Count == 4; });
            Assert.Equal(new[] { 13, 10, 9, 6 }, received.Select(r => r.CommandDataType));
            // Index 2 is the Clock run, the third command received; its script element carries the
            // script path, the task path and the changed item.
            var script = XElement.Parse(received[2].Data).Element("script");
            Assert.Equal("||Data|Scripts|Clock", (string)script.Attribute("path"));
            Assert.Equal(Clock, (string)script.Attribute("taskpath"));
            Assert.Equal("||Data|Sources|Sheet 1!A1", (string)script.Attribute("change"));
        }

        [Fact]
        public void ATaskAssignedActivatedAndRemoved_ReachesTheEnginesConfiguration_AndTheEnginesOwnChangeIsFollowed()
        {
            var row = EngineRow();

            // Assigned as the module assigns (inactive), then activated as the engines' view does.
            _Fixture.On(() =>
            {
                // Added inactive first, then the engine's config must show it off.
                row.Config.AddOrModifyTask(Purge, false);
                row.SignalClientConfigWasModified();
            });
            DataServerFixture.WaitFor(() => EngineConfig().Tasks.ContainsKey(Purge) && !EngineConfig().Tasks[Purge]);
            _Fixture.On(() =>
            {
                // The same task turned active, which must reach the engine's config.
                row.Config.AddOrModifyTask(Purge, true);
                row.SignalClientConfigWasModified();
            });
            DataServerFixture.WaitFor(() => EngineConfig().Tasks[Purge]);

            // Removed as the module removes a deleted task from every engine.
            _Fixture.On(() =>
            {
                // Clock is removed and the config is assigned back to the row before the change is
                // signalled.
                row.Config.RemoveTask(Clock);
                var config = row.Config;
                row.Config = config;
                row.SignalClientConfigWasModified();
            });
            DataServerFixture.WaitFor(() => !EngineConfig().Tasks.ContainsKey(Clock));

            var changed = 0;
            // The handler is attached before the engine writes its own change.
            _Fixture.On(() => row.ConfigurationChanged += (s, e) => Interlocked.Increment(ref changed));
            var own = EngineConfig();
            own.ScriptTaskExecutionEnabled = false;
            _Fixture.On(() => ((BackboneDataItem)_Engine[new BackboneDataPointer(_ConfigPath)]).Value = own.Value);
            DataServerFixture.WaitFor(() => _Fixture.On(() => !row.ScriptTaskExecutionEnabled));
            // Following the engine's change also raised ConfigurationChanged.
            Assert.True(changed > 0);
        }

        [Fact]
        public void TheEnginesStatus_IsRequestedWhileTheModuleHasTheFocus()
        {
            var request = BackboneConnection.ScriptingStatusRequestPath;
            // Reads the request item through the engine's connection; null while the engine has no
            // root or no such item.
            Func<string> value = () => _Fixture.On(() =>
            {
                var item = _Engine.Root == null ? null : _Engine[new BackboneDataPointer(request)] as BackboneDataItem;
                return item == null ? null : item.Value as string;
            });

            // Turning requests on gives the item a non-empty value.
            _Fixture.On(() => _Manager.EnableScriptingStatusRequests(false));
            DataServerFixture.WaitFor(() => !string.IsNullOrEmpty(value()));
            var first = value();
            // A short pause comes between the first value and its renewal, which must differ from
            // it.
            Thread.Sleep(20);
            _Fixture.On(() => _Manager.UpdateScriptingStatusRequestDataItemValue());
            DataServerFixture.WaitFor(() => value() != first);

            _Fixture.On(() => _Manager.DisableScriptingStatusRequests(false));
            // Turning requests off empties the value.
            DataServerFixture.WaitFor(() => value() == string.Empty);
            // No request running: nothing is renewed.
            _Fixture.On(() => _Manager.UpdateScriptingStatusRequestDataItemValue());
            // While requests are off, an update leaves the value empty.
            Thread.Sleep(300);
            Assert.Equal(string.Empty, value());
        }

        [Fact]
        public void TheTaskList_SortsNumbersBeforeTextByValue_TextIgnoringCase_AndColumnByColumn()
        {
            // TaskName comes from the path's last segment, so "||Data|Tasks|b" sorts as "b".
            Func<string, string, ScriptTask> task = (path, script) => new ScriptTask(TaskActiveState.True, path)
            {
                Task = new ScriptEvent { ScriptName = script, RunMode = ScriptRunMode.Timed }
            };
            var tasks = new List<ScriptTask>
            {
                task("||Data|Tasks|b", "10"), task("||Data|Tasks|a", "9"), task("||Data|Tasks|C", "x"), task("||Data|Tasks|d", "x")
            };

            var byScript = new ArrayList(tasks);
            // A null direction sorts ascending. Scripts "9" and "10" sort as numbers, giving a and
            // then b, ahead of the text "x". The two "x" tasks tie and fall to TaskName
            // descending, ignoring case, which gives d before C.
            byScript.Sort(new TaskColumnComparer(new Dictionary<string, ListSortDirection?> { { "ScriptName", null }, { "TaskName", ListSortDirection.Descending } }));
            Assert.Equal(new[] { "a", "b", "d", "C" }, byScript.Cast<ScriptTask>().Select(t => t.TaskName));

            var byName = new ArrayList(tasks);
            // Names ignoring case: a, b, C, d.
            byName.Sort(new TaskColumnComparer(new Dictionary<string, ListSortDirection?> { { "TaskName", ListSortDirection.Ascending } }));
            Assert.Equal(new[] { "a", "b", "C", "d" }, byName.Cast<ScriptTask>().Select(t => t.TaskName));
        }
    }
}
