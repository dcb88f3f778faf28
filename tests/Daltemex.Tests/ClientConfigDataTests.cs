/*
 * Tests ClientConfigData's XML round trip, in which settings and tasks set on one instance are
 * written through Value and parsed into another by the string constructor, and
 * AssignScriptTasksFromString, which replaces the task list.
 */
using Daltemex.Configuration;
using Xunit;

namespace Daltemex.Tests
{
    public class ClientConfigDataTests
    {
        [Fact]
        public void Settings_written_as_xml_are_read_back()
        {
            var config = new ClientConfigData
            {
                ClientIdentifier = "player-7",
                PrimaryDataPipeServerIp = "127.0.0.1",
                PrimaryDataPipePort = 9100,
                UseSecondaryDataPipeServer = true,
                SecondaryDataPipeServerIp = "127.0.0.1",
                SecondaryDataPipePort = 9101,
                ScriptTaskExecutionEnabled = true,
                LogServerId = "log-1",
                DisconnectedWaterMark = true
            };
            // Tasks are keyed by path with an active flag; one flag of each value is checked after
            // the round trip, so a false flag is shown not to be lost.
            config.AddOrModifyTask(@"tasks\cleanup.xml", true);
            config.AddOrModifyTask(@"tasks\report.xml", false);

            var back = new ClientConfigData(config.Value);

            Assert.Equal("player-7", back.ClientIdentifier);
            Assert.Equal("127.0.0.1", back.PrimaryDataPipeServerIp);
            Assert.Equal(9100, back.PrimaryDataPipePort);
            Assert.True(back.UseSecondaryDataPipeServer);
            Assert.Equal(9101, back.SecondaryDataPipePort);
            Assert.True(back.ScriptTaskExecutionEnabled);
            Assert.Equal("log-1", back.LogServerId);
            Assert.True(back.DisconnectedWaterMark);
            Assert.True(back.Tasks[@"tasks\cleanup.xml"]);
            Assert.False(back.Tasks[@"tasks\report.xml"]);
        }

        [Fact]
        public void Assigned_task_list_replaces_the_tasks_and_enables_each_and_bad_xml_keeps_them()
        {
            var config = new ClientConfigData { ClientIdentifier = "player-8" };
            config.AddOrModifyTask("old.xml", true);
            var taskSource = new ClientConfigData();
            taskSource.AddOrModifyTask("new.xml", false);

            // ScriptTasks gives taskSource's list XML. Assigning it removes old.xml and makes
            // new.xml true although it was added as false, so every assigned task is enabled.
            config.AssignScriptTasksFromString(taskSource.ScriptTasks);
            Assert.False(config.Tasks.ContainsKey("old.xml"));
            Assert.True(config.Tasks["new.xml"]);

            // XML that is not closed leaves the existing tasks as they are instead of clearing
            // them.
            config.AssignScriptTasksFromString("<scripttasklist");
            Assert.True(config.Tasks["new.xml"]);
        }
    }
}
