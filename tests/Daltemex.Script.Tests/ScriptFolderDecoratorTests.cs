/*
 * Checks that the engine folder decorator completes a partly built engine folder on the server.
 * The folder starts with only Data|Tasks and one task item, with no Settings folder and no run
 * requests. The decorator fills in its settings, name and run-request members some time after it
 * is constructed, so the test polls for them. It then checks that the existing task was read into
 * Events. A second connection must see the Settings folder, a generated engine name and access
 * metadata on that folder.
 */
using System;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Script.Decorators;
using Xunit;

namespace Daltemex.Script.Tests
{
    public class ScriptFolderDecoratorTests : IDisposable
    {
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        [Fact]
        public void EngineFolder_MissingFoldersAndItemsCreated_TasksLinked()
        {
            var connection = _Fixture.Connect();
            var engineFolder = _Fixture.On(() =>
            {
                var folder = connection.EnsureFullPath("||System|Installed|Engine");
                var data = connection.AppendPublishFolder(folder, "Data");
                var tasks = connection.AppendPublishFolder(data, "Tasks");
                // The task item's value is ScriptEvent XML naming the script "||Data|S", which the
                // decorator must parse into its event list.
                connection.AppendPublishItem(tasks, new BackboneDataItem("T", "<ScriptEvent><ScriptName>||Data|S</ScriptName></ScriptEvent>", BackboneDataType.ScriptTaskDataType));
                return folder;
            });

            var decorator = new ScriptEngineFolderDecorator(connection, engineFolder, true);

            // These properties become non-null only after the decorator's setup finishes, so they
            // are polled rather than read right away.
            DataServerFixture.WaitFor(() => decorator.ScriptEngineSettingsDataItem != null && decorator.ScriptEngineNameDataItem != null && decorator.RunRequestsFolder != null);
            Assert.Single(decorator.Events);
            Assert.Equal("||Data|S", decorator.Events[0].Item.ScriptName);
            var reader = _Fixture.Connect();
            Assert.NotNull(reader.GetFolder(new BackboneDataPointer("||System|Installed|Engine|Settings")));
            Assert.StartsWith("Script Engine (", (string)reader["||System|Installed|Engine|Settings|Name"].Value);
            // Besides creating the folder, the decorator also tags it with AccessAttributes system
            // metadata.
            Assert.True(reader["||System|Installed|Engine|Settings"].SystemMetadata.ContainsKey("AccessAttributes"));
        }
    }
}
