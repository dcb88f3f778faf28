using System;
using System.IO;
using System.Threading.Tasks;
using Daltemex.Moxie.ClientLoggingAgent.Status.Client.SqlCE;
using Xunit;

/// <summary>The agent's status database file as the connector opens it.</summary>
public class SqlCEContentLogStatusRepositoryConnectorTests
{
    [Fact]
    public void OpenOfAFileThatCannotBeOpened_FailsAtOnceAndStaysClosed()
    {
        // Its folder does not exist, so the file cannot be created.
        var path = Path.Combine(Path.GetTempPath(), "cla-missing-" + Guid.NewGuid().ToString("N"), "Repository.db");
        var connector = new SqlCEContentLogStatusRepositoryConnector(path);

        var open = Task.Run(() => connector.Open());

        Assert.True(((IAsyncResult)open).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(20)), "Open did not return");
        Assert.IsType<InvalidOperationException>(open.Exception.InnerException);
        Assert.False(connector.IsOpen);
        Assert.Null(connector.Connection);
    }
}
