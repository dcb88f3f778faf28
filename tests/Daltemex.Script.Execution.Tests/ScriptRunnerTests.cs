using System;
using System.IO;
using System.Linq;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Script.Execution.Validation;
using Xunit;

namespace Daltemex.Script.Execution.Tests
{
    public class ScriptRunnerTests : IDisposable
    {
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        private BackboneDataItem Publish(BackboneConnection connection, string name, object value)
        {
            var item = new BackboneDataItem(name, value);
            _Fixture.On(() => connection.AppendPublishItem(connection.Root.FindChild("Data"), item));
            return item;
        }

        [Fact]
        public void Run_ScriptReadsOneItemAndWritesAnother_SeenByOtherClients()
        {
            var connection = _Fixture.Connect();
            Publish(connection, "Source", "hello");
            Publish(connection, "Sheet1", new BackboneDataSheet());
            var runner = new ScriptRunner(
                "from System import Array, String\n" +
                "source = Application.GetMoxieItems(Array[String](['||Data|Source']))[0]\n" +
                "Application.Data.GetSheet('||Data|Sheet1')['B2'].Value = source.Value.upper() + ' from ' + str(Context.ChangedItem)\n");
            string[] errors = null;
            runner.RunFailed += (s, e) => errors = e.Errors;

            runner.Run(connection, "||Data|Source", "||Data|Scripts|Copy", false);

            Assert.True(errors == null, errors == null ? null : string.Join("\n", errors));
            var reader = _Fixture.Connect();
            DataServerFixture.WaitFor(() => reader.ResolvePointer("||Data|Sheet1!B2").IsValid);
            Assert.Equal("HELLO from ||Data|Source", reader["||Data|Sheet1!B2"].Value);
        }
    }
}
