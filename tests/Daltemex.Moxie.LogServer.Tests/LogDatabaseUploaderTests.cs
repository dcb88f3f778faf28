using System;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Daltemex.Moxie.LogServer.Database;
using Daltemex.Moxie.LogServer.LogProcessing;
using Daltemex.Moxie.LogServer.Status.Database;
using Xunit;

/// <summary>
/// The uploader's work cycle against a status database that cannot be queried (SQL Server is not
/// here): every call to the repository fails, as a query does while the server is unreachable.
/// </summary>
public class LogDatabaseUploaderTests
{
    /// <summary>A stand-in for the uploader's two databases whose every call throws and is counted.</summary>
    private class FailingDatabase<T> : RealProxy
    {
        public int Calls;

        public FailingDatabase() : base(typeof(T))
        {
        }

        public T Instance => (T)GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            Interlocked.Increment(ref Calls);
            return new ReturnMessage(new InvalidOperationException("database unreachable"), (IMethodCallMessage)msg);
        }
    }

    [Fact]
    public void FailingStatusQueryIsRetriedAfterAPauseWithoutAMonitor()
    {
        var statusRepository = new FailingDatabase<ILogServerStatusRepository>();
        var loggingService = new FailingDatabase<ISqlContentLoggingService>();
        var uploader = new LogDatabaseUploader(Path.GetTempPath(), new LogDatabaseUploaderConfiguration(), ContentLogStatus.New, ContentLogStatus.ErrorWritingToPermanentStorage, statusRepository.Instance, loggingService.Instance);

        uploader.Startup();
        try
        {
            Thread.Sleep(TimeSpan.FromSeconds(2.5));
        }
        finally
        {
            uploader.Shutdown();
        }

        // One query a second: the first at once, then after each one-second pause.
        Assert.InRange(statusRepository.Calls, 1, 4);
    }
}
