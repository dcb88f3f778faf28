-- The client logging agent's status database (SQLite), written from the statements that
-- SqlCEContentLogStatusRepository and its connector send. Batches are separated by GO lines.
CREATE TABLE ContentLog
(
    Guid GUID NOT NULL PRIMARY KEY,
    ContainerID GUID NOT NULL,
    FullPath NVARCHAR(1024) NOT NULL,
    AddedDateTime DATETIME NOT NULL,
    ContentLogStatus INT NOT NULL,
    NumberOfPackagings INT NOT NULL DEFAULT 0,
    NumberOfSends INT NOT NULL DEFAULT 0
)
GO
CREATE INDEX IX_ContentLog_ContainerID ON ContentLog (ContainerID)
GO
CREATE INDEX IX_ContentLog_AddedDateTime ON ContentLog (AddedDateTime)
GO
CREATE TABLE Version
(
    Major SMALLINT NOT NULL,
    Minor SMALLINT NOT NULL,
    Revision SMALLINT NOT NULL,
    Build SMALLINT NOT NULL,
    UpgradeDateTime DATETIME NOT NULL
)
GO
