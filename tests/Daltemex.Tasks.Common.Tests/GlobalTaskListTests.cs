/*
 * Tests the script-task registry kept by DataServerScriptTasks against a DataServerFixture. The
 * constructor publishes two script task items and a global task list that names both. Each test
 * then loads the registry through its own connection and polls until it settles. Every read or
 * write of fixture data and of the shared task collections goes through _Fixture.On, and waits use
 * DataServerFixture.WaitFor with a polled condition. The tests cover list and definition edits
 * made from another connection, how UpdateItemsAssignedTasks merges several players' tasks, and a
 * CollectionChanged handler that calls UpdateItemsAssignedTasks while the list is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Daltemex.Configuration;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Script.RunRequests;
using Xunit;

namespace Daltemex.Tasks.Common.Tests
{
    /// <summary>
    /// DataServerScriptTasks keeps the global task list (||System|Global Defaults|GlobalTasks) of the data-server
    /// stand-in, with each listed task's definition read from its script task item.
    /// </summary>
    public sealed class GlobalTaskListTests : IDisposable
    {
        /// <summary>
        /// Clock and Purge are both the item paths published in the constructor and the Path
        /// entries written into the global list, so the list and the items meet on these strings.
        /// </summary>
        private const string Clock = "||Data|Tasks|Clock sync";
        private const string Purge = "||Data|Tasks|Purge";
        private const string GlobalTasks = "||System|Global Defaults|GlobalTasks";
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own
        /// fixture and its own published items.
        /// </summary>
        private readonly DataServerFixture _Fixture = new DataServerFixture();
        /// <summary>
        /// This connection only publishes the initial items; reading and later edits use other
        /// connections made with _Fixture.Connect.
        /// </summary>
        private readonly BackboneConnection _Studio;

        public GlobalTaskListTests()
        {
            _Studio = _Fixture.Connect();
            // The two task items go under ||Data|Tasks, and the GlobalTasks item under
            // ||System|Global Defaults names both, so a loaded registry is expected to hold
            // exactly two tasks.
            _Fixture.On(() =>
            {
                var tasks = _Studio.EnsureFullPath("||Data|Tasks");
                // Clock runs Timed and Purge runs PlayerManager; the tests depend on this split,
                // since only Purge counts as a player manager task.
                _Studio.AppendPublishItem(tasks, new BackboneDataItem("Clock sync", Event("||Data|Scripts|Clock", "Timed"), BackboneDataType.ScriptTaskDataType));
                _Studio.AppendPublishItem(tasks, new BackboneDataItem("Purge", Event("||Data|Scripts|Purge", "PlayerManager"), BackboneDataType.ScriptTaskDataType));
                _Studio.AppendPublishItem(_Studio.EnsureFullPath("||System|Global Defaults"),
                    new BackboneDataItem("GlobalTasks", List(Clock, Purge), BackboneDataType.StringDataType));
            });
        }

        public void Dispose()
        {
            // Closing runs through _Fixture.On, so it has to come before _Fixture.Dispose.
            _Fixture.On(DataServerScriptTasks.CloseScriptTaskCollections);
            _Fixture.Dispose();
        }

        /// <summary>
        /// Builds the value of a script task item; script and runMode are concatenated in without
        /// escaping, so they must not contain XML special characters. For example,
        /// Event("||Data|Scripts|Clock", "Timed") gives an active ScriptEvent with those two
        /// values.
        /// </summary>
        private static string Event(string script, string runMode)
        {
            return "<ScriptEvent><ScriptName>" + script + "</ScriptName><RunMode>" + runMode + "</RunMode><IsActive>true</IsActive></ScriptEvent>";
        }

        /// <summary>
        /// Each Name is the text after the last '|', so "||Data|Tasks|Purge" gives Name="Purge"; a
        /// path without '|' makes LastIndexOf return -1 and the whole path becomes the name.
        /// </summary>
        private static string List(params string[] paths)
        {
            return "<MoxieGlobalTasks><Tasks>" + string.Concat(paths.Select(p => "<Task Path=\"" + p + "\" Name=\"" + p.Substring(p.LastIndexOf('|') + 1) + "\" />")) + "</Tasks></MoxieGlobalTasks>";
        }

        /// <summary>
        /// Opens a fresh reading connection, initializes the static collection from it and returns
        /// AllScriptTasks; callers poll with WaitFor before they assert anything on it.
        /// </summary>
        private ObservableCollection<ScriptTask> Initialize()
        {
            var reader = _Fixture.Connect();
            _Fixture.On(() => DataServerScriptTasks.InitializeDataServerScriptTaskCollection(reader));
            return _Fixture.On(DataServerScriptTasks.AllScriptTasks);
        }

        /// <summary>
        /// Minimal ITaskAssignable whose config is parsed from a scripttasklist XML.
        /// GetCurrentTaskStatus returns "Running " plus the path, so a single player's status can
        /// be recognized in an assertion.
        /// </summary>
        private sealed class Player : ITaskAssignable
        {
            private ClientConfigData _Config;

            public Player(string tasksXml)
            {
                _Config = new ClientConfigData(tasksXml);
            }

            public void SetConfig(ClientConfigData config)
            {
                _Config = config;
            }

            public ClientConfigData GetConfig()
            {
                return _Config;
            }

            public string GetCurrentTaskStatus(string taskId)
            {
                return "Running " + taskId;
            }
        }

        [Fact]
        public void TheListedTasksAreLoadedWithTheirDefinitions_AndFollowTheListWhenAnotherStudioChangesIt()
        {
            var tasks = Initialize();

            // Waits for both the count and every definition; checking Count alone could pass
            // before the ScriptEvent values are read.
            DataServerFixture.WaitFor(() => _Fixture.On(() => tasks.Count == 2 && tasks.All(t => t.Task != null)));
            _Fixture.On(() =>
            {
                Assert.Equal("||Data|Scripts|Clock", tasks.Single(t => t.TaskPath == Clock).ScriptName);
                Assert.Equal(ScriptRunMode.Timed, tasks.Single(t => t.TaskPath == Clock).RunMode);
                // Only the tasks run by command are the player manager's.
                Assert.Equal(new[] { Purge }, DataServerScriptTasks.AllPlayerManagerTasks().Select(t => t.TaskPath).ToArray());
            });

            // A separate connection edits the list, as another studio would, so the registry only
            // learns of the change through what is published.
            var other = _Fixture.Connect();
            // Cutting the list down to Clock alone should drop Purge from the loaded tasks.
            _Fixture.On(() => ((BackboneDataItem)other[GlobalTasks]).Value = List(Clock));
            DataServerFixture.WaitFor(() => _Fixture.On(() => tasks.Count == 1));
            Assert.Equal(Clock, _Fixture.On(() => tasks[0].TaskPath));

            // A changed definition reaches the task in the list.
            _Fixture.On(() => ((BackboneDataItem)other[Clock]).Value = Event("||Data|Scripts|Clock v2", "Timed"));
            DataServerFixture.WaitFor(() => _Fixture.On(() => tasks[0].ScriptName == "||Data|Scripts|Clock v2"));
        }

        [Fact]
        public void TheTasksOfSelectedPlayers_AreThoseAllHave_WithTheirStatesMerged()
        {
            var tasks = Initialize();
            DataServerFixture.WaitFor(() => _Fixture.On(() => tasks.Count == 2 && tasks.All(t => t.Task != null)));
            // first has Clock and Purge active and Gone inactive; second differs only in having
            // Clock inactive; third has Clock alone.
            var first = new Player("<scripttasklist><task path=\"" + Clock + "\" active=\"true\" /><task path=\"" + Purge + "\" active=\"true\" /><task path=\"||Data|Tasks|Gone\" active=\"false\" /></scripttasklist>");
            var second = new Player("<scripttasklist><task path=\"" + Clock + "\" active=\"false\" /><task path=\"" + Purge + "\" active=\"true\" /><task path=\"||Data|Tasks|Gone\" active=\"false\" /></scripttasklist>");
            var third = new Player("<scripttasklist><task path=\"" + Clock + "\" active=\"true\" /></scripttasklist>");
            var assigned = new ObservableCollection<ScriptTask>();

            // Traced for first and second: Clock is active in one and inactive in the other,
            // giving TrueFalse; Purge is active in both, giving True; Gone is in both but not in
            // the global list.
            _Fixture.On(() => DataServerScriptTasks.UpdateItemsAssignedTasks(assigned, new List<ITaskAssignable> { first, second }));
            _Fixture.On(() =>
            {
                Assert.Equal(TaskActiveState.TrueFalse, assigned.Single(t => t.TaskPath == Clock).ActiveState);
                Assert.Equal(TaskActiveState.True, assigned.Single(t => t.TaskPath == Purge).ActiveState);
                // A task both have that the global list does not know shows as missing.
                Assert.Equal(TaskActiveState.Missing, assigned.Single(t => t.TaskPath == "||Data|Tasks|Gone").ActiveState);
                // With two players selected, the status is this fixed text rather than either
                // player's GetCurrentTaskStatus.
                Assert.Equal("Multiple Selected", assigned.Single(t => t.TaskPath == Clock).TaskCurrentStatus);
            });

            // A task only some of the players have is left out; the player manager sees its own tasks only.
            _Fixture.On(() => DataServerScriptTasks.UpdateItemsAssignedTasks(assigned, new List<ITaskAssignable> { first, third }, true));
            // first and third share only Clock, and Clock runs Timed, so the player-manager flag
            // excludes it; Purge is excluded because third lacks it, so nothing remains.
            Assert.Empty(_Fixture.On(() => assigned.ToList()));

            // With one player, its status of the task is shown.
            _Fixture.On(() => DataServerScriptTasks.UpdateItemsAssignedTasks(assigned, new List<ITaskAssignable> { third }));
            // With third alone, Clock's status is third's own "Running " text.
            Assert.Equal("Running " + Clock, _Fixture.On(() => assigned.Single().TaskCurrentStatus));
        }

        [Fact]
        public void AViewThatRefreshesTheAssignedTasksWhenTheListChanges_KeepsWorkingWhileTheListIsRebuilt()
        {
            var tasks = Initialize();
            DataServerFixture.WaitFor(() => _Fixture.On(() => tasks.Count == 2 && tasks.All(t => t.Task != null)));
            var player = new Player("<scripttasklist><task path=\"" + Clock + "\" active=\"true\" /></scripttasklist>");
            var assigned = new ObservableCollection<ScriptTask>();
            // The handler stores any exception here instead of letting it propagate, so the test
            // can assert on it after the wait.
            Exception error = null;
            // As the Script Manager's views do: a change of the list refreshes the selected player's tasks.
            _Fixture.On(() => tasks.CollectionChanged += (s, e) =>
            {
                try
                {
                    DataServerScriptTasks.UpdateItemsAssignedTasks(assigned, new List<ITaskAssignable> { player });
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });

            var other = _Fixture.Connect();
            _Fixture.On(() => ((BackboneDataItem)other[GlobalTasks]).Value = List(Clock));
            DataServerFixture.WaitFor(() => _Fixture.On(() => tasks.Count == 1));

            // No stored error and a single Clock entry show that the handler's refresh ran during
            // the rebuild and finished with the new list.
            Assert.Null(error);
            Assert.Equal(Clock, _Fixture.On(() => assigned.Single().TaskPath));
        }
    }
}
