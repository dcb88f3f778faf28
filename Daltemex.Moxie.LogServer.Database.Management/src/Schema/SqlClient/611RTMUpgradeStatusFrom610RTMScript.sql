-- Upgrades a 6.10 RTM status schema to 6.11 RTM.
-- Batches are separated by GO lines; the schema appliers split on them and run all batches in one transaction.

-- Statuses deleted after reaching permanent storage are kept here, so later status requests still find them.
CREATE TABLE [dbo].[ContentLogStatusArchive](
    [Id] BIGINT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_ContentLogStatusArchive] PRIMARY KEY,
    [LogId] UNIQUEIDENTIFIER NOT NULL,
    [ContainerId] UNIQUEIDENTIFIER NULL,
    [Status] INT NOT NULL,
    [ClientLoggingAgentComputerId] BIGINT NOT NULL,
    [ArchivedDateTimeUtc] DATETIME NOT NULL CONSTRAINT [DF_ContentLogStatusArchive_Archived] DEFAULT (GETUTCDATE()))
GO
CREATE NONCLUSTERED INDEX [IX_ContentLogStatusArchive_LogId] ON [dbo].[ContentLogStatusArchive] ([LogId])
GO
DROP PROCEDURE [dbo].[p_DeleteSentContentLogStatusWrittenToPermanentStorage]
GO
CREATE PROCEDURE [dbo].[p_DeleteSentContentLogStatusWrittenToPermanentStorage]
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO [dbo].[ContentLogStatusArchive] ([LogId], [ContainerId], [Status], [ClientLoggingAgentComputerId])
    SELECT [LogId], [ContainerId], [Status], [ClientLoggingAgentComputerId] FROM [dbo].[ContentLogStatus] WHERE [SentToClient] = 1 AND [Status] = 2;
    SET NOCOUNT OFF;
    DELETE FROM [dbo].[ContentLogStatus] WHERE [SentToClient] = 1 AND [Status] = 2;
END
GO
-- @status is NULL when the log has no archived status.
CREATE PROCEDURE [dbo].[p_GetContentLogStatusFromArchive]
    @logId UNIQUEIDENTIFIER, @status INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @status = NULL;
    SELECT TOP(1) @status = [Status] FROM [dbo].[ContentLogStatusArchive] WHERE [LogId] = @logId ORDER BY [Id] DESC;
END
GO
CREATE PROCEDURE [dbo].[p_PurgeContentLogStatusArchive]
    @olderThanDays INT
AS
BEGIN
    SET NOCOUNT ON;
    DELETE FROM [dbo].[ContentLogStatusArchive] WHERE [ArchivedDateTimeUtc] < DATEADD(DAY, -@olderThanDays, GETUTCDATE());
END
GO
