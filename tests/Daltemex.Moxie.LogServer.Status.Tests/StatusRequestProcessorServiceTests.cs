/*
 * Tests StatusRequestProcessorService.Process with a mocked repository and a mocked container
 * finder, and no file system. Each test feeds request records for one fixed computer, then uses
 * Moq verification to check which requested statuses were added and how often the finder was
 * asked. The helpers keep the forest, domain and computer names the same in the call and in every
 * verification, so a mismatch shows up as a missing answer.
 */
using System;
using Daltemex.Moxie.ContentLogging.Status.Request;
using Daltemex.Moxie.LogServer.Status.Database;
using Daltemex.Moxie.LogServer.Status.FileSystem;
using Moq;
using Xunit;

/// <summary>
/// A client's status request is answered below the SQL boundary: each requested log gets a
/// requested status, from the archive or from the search for its container.
/// </summary>
public class StatusRequestProcessorServiceTests
{
    /// <summary>
    /// These are loose mocks: calls without a setup return defaults, e.g. false from
    /// ResetContentLogStatusSentToClient and the enum default from the archive.
    /// </summary>
    private readonly Mock<ILogServerStatusRepository> _Repository = new Mock<ILogServerStatusRepository>();
    private readonly Mock<IContainerFinder> _Finder = new Mock<IContainerFinder>();

    private void Process(params StatusRequestRecord[] records)
    {
        // Each call builds a new service, so no state carries over between Process calls.
        new StatusRequestProcessorService(_Repository.Object, _Finder.Object).Process(records, "forest.example", "DOMAIN", "CLIENT01");
    }

    private void VerifyAnswered(Guid logId, Guid? containerId, ContentLogStatus status)
    {
        // Times.Once also catches a log that is answered twice.
        _Repository.Verify(r => r.AddRequestedContentLogStatus(logId, containerId, status, "forest.example", "DOMAIN", "CLIENT01"), Times.Once());
    }

    private void FindContainer(Guid containerId, bool requested)
    {
        string[] errors;
        // Moq records the out value at setup time, so this container id reports the given
        // requested flag; errors comes back null and the call returns true.
        _Finder.Setup(f => f.TryFindContainer(containerId, "forest.example", "DOMAIN", "CLIENT01", out requested, out errors)).Returns(true);
    }

    [Fact]
    public void ArchivedStatusIsReturnedWithoutSearchingTheContainer()
    {
        Guid logId = Guid.NewGuid(), containerId = Guid.NewGuid();
        // The archive answer goes out unchanged together with the request's container id.
        _Repository.Setup(r => r.GetContentLogStatusFromArchive(logId)).Returns(ContentLogStatus.WrittenToPermanentStorage);

        Process(new StatusRequestRecord(logId, containerId));

        VerifyAnswered(logId, containerId, ContentLogStatus.WrittenToPermanentStorage);
        bool requested;
        string[] errors;
        // Never means the finder is not consulted at all once the archive has an answer.
        _Finder.Verify(f => f.TryFindContainer(It.IsAny<Guid>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>(), out requested, out errors), Times.Never());
    }

    [Fact]
    public void PendingStatusThatIsResetIsNotAnsweredAgain()
    {
        var logId = Guid.NewGuid();
        // When the reset succeeds, processing stops there for that log: there is no archive lookup
        // and no new requested status.
        _Repository.Setup(r => r.ResetContentLogStatusSentToClient(logId)).Returns(true);

        Process(new StatusRequestRecord(logId, Guid.NewGuid()));

        _Repository.Verify(r => r.GetContentLogStatusFromArchive(It.IsAny<Guid>()), Times.Never());
        _Repository.Verify(r => r.AddRequestedContentLogStatus(It.IsAny<Guid>(), It.IsAny<Guid?>(), It.IsAny<ContentLogStatus>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()), Times.Never());
    }

    [Fact]
    public void UnknownLogsAreAnsweredFromTheirContainersSearchedOnce()
    {
        Guid waiting = Guid.NewGuid(), missing = Guid.NewGuid();
        Guid a = Guid.NewGuid(), b = Guid.NewGuid(), c = Guid.NewGuid(), d = Guid.NewGuid(), e = Guid.NewGuid();
        // The archive knows none of them: it answers LogFileNotFound.
        _Repository.Setup(r => r.GetContentLogStatusFromArchive(It.IsAny<Guid>())).Returns(ContentLogStatus.LogFileNotFound);
        // Both searches succeed; requested is true for the waiting container and false for the
        // missing one.
        FindContainer(waiting, true);
        FindContainer(missing, false);

        // Two logs share each container, and a fifth names Guid.Empty as its container.
        Process(new StatusRequestRecord(a, waiting), new StatusRequestRecord(b, waiting),
            new StatusRequestRecord(c, missing), new StatusRequestRecord(d, missing), new StatusRequestRecord(e, Guid.Empty));

        // A found container with requested true gives ContainerFileNotUnpacked; with requested
        // false the archive's LogFileNotFound stays.
        VerifyAnswered(a, waiting, ContentLogStatus.ContainerFileNotUnpacked);
        VerifyAnswered(b, waiting, ContentLogStatus.ContainerFileNotUnpacked);
        VerifyAnswered(c, missing, ContentLogStatus.LogFileNotFound);
        VerifyAnswered(d, missing, ContentLogStatus.LogFileNotFound);
        // No container named: not found, without a search.
        VerifyAnswered(e, null, ContentLogStatus.LogFileNotFound);
        bool requested;
        string[] errors;
        // Five records lead to exactly two searches, one per distinct non-empty container: the
        // result is reused for the second log in each pair, and Guid.Empty is never searched.
        _Finder.Verify(f => f.TryFindContainer(It.IsAny<Guid>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>(), out requested, out errors), Times.Exactly(2));
    }
}
