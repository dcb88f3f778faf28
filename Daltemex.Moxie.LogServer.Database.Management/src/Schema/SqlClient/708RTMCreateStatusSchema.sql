-- Status schema (7.08 RTM): 6.11 plus the batched archive purge.
-- Batches are separated by GO lines; the schema appliers split on them and run all batches in one transaction.

CREATE TABLE [dbo].[ClientLoggingAgentComputer](
    [Id] BIGINT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_ClientLoggingAgentComputer] PRIMARY KEY,
    [Forest] NVARCHAR(256) NULL,
    [Domain] NVARCHAR(256) NULL,
    [ComputerName] NVARCHAR(256) NOT NULL,
    [AddedDateTime] DATETIME NOT NULL CONSTRAINT [DF_ClientLoggingAgentComputer_Added] DEFAULT (GETUTCDATE()))
GO
CREATE TABLE [dbo].[ContentLogStatus](
    [Id] BIGINT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_ContentLogStatus] PRIMARY KEY,
    [ClientLoggingAgentComputerId] BIGINT NOT NULL CONSTRAINT [FK_ContentLogStatus_Computer] REFERENCES [dbo].[ClientLoggingAgentComputer]([Id]) ON DELETE CASCADE,
    [LogId] UNIQUEIDENTIFIER NOT NULL,
    [ContainerId] UNIQUEIDENTIFIER NULL,
    [LogFilePath] NVARCHAR(1024) NULL,
    [Status] INT NOT NULL,
    [SentToClient] BIT NOT NULL CONSTRAINT [DF_ContentLogStatus_Sent] DEFAULT (0),
    [AddedDateTimeUtc] DATETIME NOT NULL CONSTRAINT [DF_ContentLogStatus_Added] DEFAULT (GETUTCDATE()),
    [UpdatedDateTimeUtc] DATETIME NOT NULL CONSTRAINT [DF_ContentLogStatus_Updated] DEFAULT (GETUTCDATE()))
GO
CREATE NONCLUSTERED INDEX [IX_ContentLogStatus_LogId] ON [dbo].[ContentLogStatus] ([LogId])
GO
CREATE TABLE [dbo].[ContainerStatus](
    [Id] BIGINT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_ContainerStatus] PRIMARY KEY,
    [ClientLoggingAgentComputerId] BIGINT NOT NULL CONSTRAINT [FK_ContainerStatus_Computer] REFERENCES [dbo].[ClientLoggingAgentComputer]([Id]) ON DELETE CASCADE,
    [ContainerId] UNIQUEIDENTIFIER NOT NULL,
    [ContainerFilePath] NVARCHAR(1024) NULL,
    [Status] INT NOT NULL,
    [SentToClient] BIT NOT NULL CONSTRAINT [DF_ContainerStatus_Sent] DEFAULT (0),
    [AddedDateTimeUtc] DATETIME NOT NULL CONSTRAINT [DF_ContainerStatus_Added] DEFAULT (GETUTCDATE()),
    [UpdatedDateTimeUtc] DATETIME NOT NULL CONSTRAINT [DF_ContainerStatus_Updated] DEFAULT (GETUTCDATE()))
GO
CREATE TABLE [dbo].[RequestedContentLogStatus](
    [Id] BIGINT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_RequestedContentLogStatus] PRIMARY KEY,
    [ClientLoggingAgentComputerId] BIGINT NOT NULL CONSTRAINT [FK_RequestedContentLogStatus_Computer] REFERENCES [dbo].[ClientLoggingAgentComputer]([Id]) ON DELETE CASCADE,
    [LogId] UNIQUEIDENTIFIER NOT NULL,
    [ContainerId] UNIQUEIDENTIFIER NULL,
    [Status] INT NOT NULL,
    [SentToClient] BIT NOT NULL CONSTRAINT [DF_RequestedContentLogStatus_Sent] DEFAULT (0),
    [AddedDateTimeUtc] DATETIME NOT NULL CONSTRAINT [DF_RequestedContentLogStatus_Added] DEFAULT (GETUTCDATE()),
    [UpdatedDateTimeUtc] DATETIME NOT NULL CONSTRAINT [DF_RequestedContentLogStatus_Updated] DEFAULT (GETUTCDATE()))
GO
CREATE TYPE [dbo].[ContentLogStatusTableType] AS TABLE ([LogId] UNIQUEIDENTIFIER NOT NULL, [ContainerId] UNIQUEIDENTIFIER NULL, [LogFilePath] NVARCHAR(1024) NULL, [Status] INT NOT NULL)
GO
CREATE TYPE [dbo].[ContentLogStatusUpdateTableType] AS TABLE ([LogId] UNIQUEIDENTIFIER NOT NULL, [Status] INT NOT NULL)
GO
CREATE TYPE [dbo].[LogIdTableType] AS TABLE ([LogId] UNIQUEIDENTIFIER NOT NULL)
GO
CREATE TYPE [dbo].[ContainerIdTableType] AS TABLE ([ContainerId] UNIQUEIDENTIFIER NOT NULL)
GO
CREATE TYPE [dbo].[ContainerStatusTableType] AS TABLE ([ContainerId] UNIQUEIDENTIFIER NOT NULL, [ContainerFilePath] NVARCHAR(1024) NULL, [Status] INT NOT NULL)
GO
CREATE TYPE [dbo].[RequestedContentLogStatusTableType] AS TABLE ([LogId] UNIQUEIDENTIFIER NOT NULL, [ContainerId] UNIQUEIDENTIFIER NULL, [Status] INT NOT NULL)
GO
CREATE TABLE [dbo].[Version](
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_Version] PRIMARY KEY,
    [Major] INT NOT NULL,
    [Minor] INT NOT NULL,
    [Build] INT NOT NULL,
    [Revision] INT NOT NULL,
    [AppliedDateTimeUtc] DATETIME NOT NULL CONSTRAINT [DF_Version_Applied] DEFAULT (GETUTCDATE()))
GO
CREATE VIEW [dbo].[v_Version] AS
SELECT [Id], [Major], [Minor], [Build], [Revision], [AppliedDateTimeUtc] FROM [dbo].[Version]
GO
-- Records a schema version; @id returns the new row.
CREATE PROCEDURE [dbo].[p_SetVersion]
    @major INT, @minor INT, @revision INT, @build INT, @id INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO [dbo].[Version] ([Major], [Minor], [Build], [Revision]) VALUES (@major, @minor, @build, @revision);
    SET @id = SCOPE_IDENTITY();
END
GO
-- Returns the latest recorded version; @id is NULL when none is recorded.
CREATE PROCEDURE [dbo].[p_GetVersion]
    @id INT OUTPUT, @major INT OUTPUT, @minor INT OUTPUT, @revision INT OUTPUT, @build INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT @id = NULL, @major = NULL, @minor = NULL, @revision = NULL, @build = NULL;
    SELECT TOP(1) @id = [Id], @major = [Major], @minor = [Minor], @revision = [Revision], @build = [Build]
    FROM [dbo].[Version] ORDER BY [Id] DESC;
END
GO
CREATE PROCEDURE [dbo].[p_VersionExists]
    @major INT, @minor INT, @revision INT, @build INT, @exists BIT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @exists = CASE WHEN EXISTS (SELECT 1 FROM [dbo].[Version]
        WHERE [Major] = @major AND [Minor] = @minor AND [Revision] = @revision AND [Build] = @build) THEN 1 ELSE 0 END;
END
GO
-- The name tells the schema appliers which schema this database holds.
CREATE PROCEDURE [dbo].[p_GetSchemaName]
    @schemaName NVARCHAR(30) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @schemaName = N'Daltemex Log Status';
END
GO
-- Finds the client computer by forest, domain and name, adding it when unknown.
CREATE PROCEDURE [dbo].[p_GetClientLoggingAgentComputerId]
    @forest NVARCHAR(256), @domain NVARCHAR(256), @computerName NVARCHAR(256), @id BIGINT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT @id = [Id] FROM [dbo].[ClientLoggingAgentComputer] WITH (UPDLOCK, HOLDLOCK)
    WHERE [ComputerName] = @computerName AND ISNULL([Forest], N'') = ISNULL(@forest, N'') AND ISNULL([Domain], N'') = ISNULL(@domain, N'');
    IF @id IS NULL
    BEGIN
        INSERT INTO [dbo].[ClientLoggingAgentComputer] ([Forest], [Domain], [ComputerName]) VALUES (@forest, @domain, @computerName);
        SET @id = SCOPE_IDENTITY();
    END
END
GO
CREATE PROCEDURE [dbo].[p_AddContentLogStatus]
    @logId UNIQUEIDENTIFIER, @containerId UNIQUEIDENTIFIER, @logFilePath NVARCHAR(1024), @status INT,
    @forest NVARCHAR(256), @domain NVARCHAR(256), @computerName NVARCHAR(256), @id BIGINT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @computerId BIGINT;
    EXEC [dbo].[p_GetClientLoggingAgentComputerId] @forest, @domain, @computerName, @computerId OUTPUT;
    INSERT INTO [dbo].[ContentLogStatus] ([ClientLoggingAgentComputerId], [LogId], [ContainerId], [LogFilePath], [Status])
    VALUES (@computerId, @logId, @containerId, @logFilePath, @status);
    SET @id = SCOPE_IDENTITY();
END
GO
CREATE PROCEDURE [dbo].[p_AddContentLogStatuses]
    @contentLogStatuses [dbo].[ContentLogStatusTableType] READONLY,
    @forest NVARCHAR(256), @domain NVARCHAR(256), @computerName NVARCHAR(256)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @computerId BIGINT;
    EXEC [dbo].[p_GetClientLoggingAgentComputerId] @forest, @domain, @computerName, @computerId OUTPUT;
    INSERT INTO [dbo].[ContentLogStatus] ([ClientLoggingAgentComputerId], [LogId], [ContainerId], [LogFilePath], [Status])
    SELECT @computerId, [LogId], [ContainerId], [LogFilePath], [Status] FROM @contentLogStatuses;
END
GO
CREATE PROCEDURE [dbo].[p_UpdateContentLogStatus]
    @status INT, @logId UNIQUEIDENTIFIER
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE [dbo].[ContentLogStatus] SET [Status] = @status, [SentToClient] = 0, [UpdatedDateTimeUtc] = GETUTCDATE() WHERE [LogId] = @logId;
END
GO
CREATE PROCEDURE [dbo].[p_UpdateContentLogStatuses]
    @contentLogStatuses [dbo].[ContentLogStatusUpdateTableType] READONLY
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE s SET s.[Status] = t.[Status], s.[SentToClient] = 0, s.[UpdatedDateTimeUtc] = GETUTCDATE()
    FROM [dbo].[ContentLogStatus] AS s INNER JOIN @contentLogStatuses AS t ON t.[LogId] = s.[LogId];
END
GO
CREATE PROCEDURE [dbo].[p_DeleteContentLogStatus]
    @logId UNIQUEIDENTIFIER
AS
BEGIN
    SET NOCOUNT ON;
    DELETE FROM [dbo].[ContentLogStatus] WHERE [LogId] = @logId;
END
GO
CREATE PROCEDURE [dbo].[p_DeleteContentLogStatuses]
    @contentLogStatuses [dbo].[LogIdTableType] READONLY
AS
BEGIN
    SET NOCOUNT ON;
    DELETE s FROM [dbo].[ContentLogStatus] AS s INNER JOIN @contentLogStatuses AS t ON t.[LogId] = s.[LogId];
END
GO
-- Returns up to @maximumRecordCount statuses not yet sent to the computer and marks them sent.
CREATE PROCEDURE [dbo].[p_GetContentLogStatusForComputer]
    @computerName NVARCHAR(256), @maximumRecordCount INT, @forest NVARCHAR(256), @domain NVARCHAR(256)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @computerId BIGINT;
    EXEC [dbo].[p_GetClientLoggingAgentComputerId] @forest, @domain, @computerName, @computerId OUTPUT;
    DECLARE @sent TABLE ([Id] BIGINT PRIMARY KEY);
    UPDATE TOP(@maximumRecordCount) [dbo].[ContentLogStatus] SET [SentToClient] = 1
    OUTPUT inserted.[Id] INTO @sent
    WHERE [ClientLoggingAgentComputerId] = @computerId AND [SentToClient] = 0;
    SELECT [Id], [ClientLoggingAgentComputerId], [LogId], [ContainerId], [LogFilePath], [Status], [AddedDateTimeUtc], [UpdatedDateTimeUtc] FROM [dbo].[ContentLogStatus] WHERE [Id] IN (SELECT [Id] FROM @sent) ORDER BY [Id];
END
GO
CREATE PROCEDURE [dbo].[p_ResetContentLogStatusSentToClient]
    @logId UNIQUEIDENTIFIER
AS
BEGIN
    UPDATE [dbo].[ContentLogStatus] SET [SentToClient] = 0 WHERE [LogId] = @logId AND [SentToClient] = 1;
END
GO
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
CREATE PROCEDURE [dbo].[p_AddContainerStatus]
    @containerId UNIQUEIDENTIFIER, @containerFilePath NVARCHAR(1024), @status INT,
    @forest NVARCHAR(256), @domain NVARCHAR(256), @computerName NVARCHAR(256), @id BIGINT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @computerId BIGINT;
    EXEC [dbo].[p_GetClientLoggingAgentComputerId] @forest, @domain, @computerName, @computerId OUTPUT;
    INSERT INTO [dbo].[ContainerStatus] ([ClientLoggingAgentComputerId], [ContainerId], [ContainerFilePath], [Status])
    VALUES (@computerId, @containerId, @containerFilePath, @status);
    SET @id = SCOPE_IDENTITY();
END
GO
CREATE PROCEDURE [dbo].[p_AddContainerStatuses]
    @containerStatuses [dbo].[ContainerStatusTableType] READONLY,
    @forest NVARCHAR(256), @domain NVARCHAR(256), @computerName NVARCHAR(256)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @computerId BIGINT;
    EXEC [dbo].[p_GetClientLoggingAgentComputerId] @forest, @domain, @computerName, @computerId OUTPUT;
    INSERT INTO [dbo].[ContainerStatus] ([ClientLoggingAgentComputerId], [ContainerId], [ContainerFilePath], [Status])
    SELECT @computerId, [ContainerId], [ContainerFilePath], [Status] FROM @containerStatuses;
END
GO
CREATE PROCEDURE [dbo].[p_UpdateContainerStatus]
    @status INT, @containerId UNIQUEIDENTIFIER
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE [dbo].[ContainerStatus] SET [Status] = @status, [SentToClient] = 0, [UpdatedDateTimeUtc] = GETUTCDATE() WHERE [ContainerId] = @containerId;
END
GO
CREATE PROCEDURE [dbo].[p_DeleteContainerStatus]
    @containerId UNIQUEIDENTIFIER
AS
BEGIN
    SET NOCOUNT ON;
    DELETE FROM [dbo].[ContainerStatus] WHERE [ContainerId] = @containerId;
END
GO
CREATE PROCEDURE [dbo].[p_DeleteContainerStatuses]
    @containerStatuses [dbo].[ContainerIdTableType] READONLY
AS
BEGIN
    SET NOCOUNT ON;
    DELETE s FROM [dbo].[ContainerStatus] AS s INNER JOIN @containerStatuses AS t ON t.[ContainerId] = s.[ContainerId];
END
GO
-- Returns up to @maximumRecordCount statuses not yet sent to the computer and marks them sent.
CREATE PROCEDURE [dbo].[p_GetContainerStatusForComputer]
    @computerName NVARCHAR(256), @maximumRecordCount INT, @forest NVARCHAR(256), @domain NVARCHAR(256)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @computerId BIGINT;
    EXEC [dbo].[p_GetClientLoggingAgentComputerId] @forest, @domain, @computerName, @computerId OUTPUT;
    DECLARE @sent TABLE ([Id] BIGINT PRIMARY KEY);
    UPDATE TOP(@maximumRecordCount) [dbo].[ContainerStatus] SET [SentToClient] = 1
    OUTPUT inserted.[Id] INTO @sent
    WHERE [ClientLoggingAgentComputerId] = @computerId AND [SentToClient] = 0;
    SELECT [Id], [ClientLoggingAgentComputerId], [ContainerId], [ContainerFilePath], [Status], [AddedDateTimeUtc], [UpdatedDateTimeUtc] FROM [dbo].[ContainerStatus] WHERE [Id] IN (SELECT [Id] FROM @sent) ORDER BY [Id];
END
GO
CREATE PROCEDURE [dbo].[p_ResetContainerStatusSentToClient]
    @containerId UNIQUEIDENTIFIER
AS
BEGIN
    UPDATE [dbo].[ContainerStatus] SET [SentToClient] = 0 WHERE [ContainerId] = @containerId AND [SentToClient] = 1;
END
GO
CREATE PROCEDURE [dbo].[p_AddRequestedContentLogStatus]
    @logId UNIQUEIDENTIFIER, @containerId UNIQUEIDENTIFIER, @status INT,
    @forest NVARCHAR(256), @domain NVARCHAR(256), @computerName NVARCHAR(256), @id BIGINT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @computerId BIGINT;
    EXEC [dbo].[p_GetClientLoggingAgentComputerId] @forest, @domain, @computerName, @computerId OUTPUT;
    INSERT INTO [dbo].[RequestedContentLogStatus] ([ClientLoggingAgentComputerId], [LogId], [ContainerId], [Status])
    VALUES (@computerId, @logId, @containerId, @status);
    SET @id = SCOPE_IDENTITY();
END
GO
CREATE PROCEDURE [dbo].[p_AddRequestedContentLogStatuses]
    @requestedContentLogStatuses [dbo].[RequestedContentLogStatusTableType] READONLY,
    @forest NVARCHAR(256), @domain NVARCHAR(256), @computerName NVARCHAR(256)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @computerId BIGINT;
    EXEC [dbo].[p_GetClientLoggingAgentComputerId] @forest, @domain, @computerName, @computerId OUTPUT;
    INSERT INTO [dbo].[RequestedContentLogStatus] ([ClientLoggingAgentComputerId], [LogId], [ContainerId], [Status])
    SELECT @computerId, [LogId], [ContainerId], [Status] FROM @requestedContentLogStatuses;
END
GO
CREATE PROCEDURE [dbo].[p_DeleteRequestedContentLogStatus]
    @logId UNIQUEIDENTIFIER
AS
BEGIN
    SET NOCOUNT ON;
    DELETE FROM [dbo].[RequestedContentLogStatus] WHERE [LogId] = @logId;
END
GO
CREATE PROCEDURE [dbo].[p_DeleteRequestedContentLogStatuses]
    @contentLogStatuses [dbo].[LogIdTableType] READONLY
AS
BEGIN
    SET NOCOUNT ON;
    DELETE s FROM [dbo].[RequestedContentLogStatus] AS s INNER JOIN @contentLogStatuses AS t ON t.[LogId] = s.[LogId];
END
GO
-- Returns up to @maximumRecordCount statuses not yet sent to the computer and marks them sent.
CREATE PROCEDURE [dbo].[p_GetRequestedContentLogStatusForComputer]
    @computerName NVARCHAR(256), @maximumRecordCount INT, @forest NVARCHAR(256), @domain NVARCHAR(256)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @computerId BIGINT;
    EXEC [dbo].[p_GetClientLoggingAgentComputerId] @forest, @domain, @computerName, @computerId OUTPUT;
    DECLARE @sent TABLE ([Id] BIGINT PRIMARY KEY);
    UPDATE TOP(@maximumRecordCount) [dbo].[RequestedContentLogStatus] SET [SentToClient] = 1
    OUTPUT inserted.[Id] INTO @sent
    WHERE [ClientLoggingAgentComputerId] = @computerId AND [SentToClient] = 0;
    SELECT [Id], [ClientLoggingAgentComputerId], [LogId], [ContainerId], [Status], [AddedDateTimeUtc], [UpdatedDateTimeUtc] FROM [dbo].[RequestedContentLogStatus] WHERE [Id] IN (SELECT [Id] FROM @sent) ORDER BY [Id];
END
GO
CREATE PROCEDURE [dbo].[p_ResetSentContentLogStatusWrittenToPermanentStorage]
AS
BEGIN
    UPDATE [dbo].[ContentLogStatus] SET [SentToClient] = 0 WHERE [SentToClient] = 1 AND [Status] = 2;
END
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
CREATE PROCEDURE [dbo].[p_ResetSentContentLogStatusLogFileCorrupt]
AS
BEGIN
    UPDATE [dbo].[ContentLogStatus] SET [SentToClient] = 0 WHERE [SentToClient] = 1 AND [Status] = 3;
END
GO
CREATE PROCEDURE [dbo].[p_DeleteSentContentLogStatusLogFileCorrupt]
AS
BEGIN
    DELETE FROM [dbo].[ContentLogStatus] WHERE [SentToClient] = 1 AND [Status] = 3;
END
GO
CREATE PROCEDURE [dbo].[p_ResetSentContainerStatus]
AS
BEGIN
    UPDATE [dbo].[ContainerStatus] SET [SentToClient] = 0 WHERE [SentToClient] = 1;
END
GO
CREATE PROCEDURE [dbo].[p_DeleteSentContainerStatus]
AS
BEGIN
    DELETE FROM [dbo].[ContainerStatus] WHERE [SentToClient] = 1;
END
GO
CREATE PROCEDURE [dbo].[p_ResetSentRequestedContentLogStatus]
AS
BEGIN
    UPDATE [dbo].[RequestedContentLogStatus] SET [SentToClient] = 0 WHERE [SentToClient] = 1;
END
GO
CREATE PROCEDURE [dbo].[p_DeleteSentRequestedContentLogStatus]
AS
BEGIN
    DELETE FROM [dbo].[RequestedContentLogStatus] WHERE [SentToClient] = 1;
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
-- Removes at most 10000 archived rows older than @olderThanDays per call.
CREATE PROCEDURE [dbo].[p_Purge10000ContentLogStatusArchive]
    @olderThanDays INT
AS
BEGIN
    SET NOCOUNT ON;
    DELETE TOP(10000) FROM [dbo].[ContentLogStatusArchive] WHERE [ArchivedDateTimeUtc] < DATEADD(DAY, -@olderThanDays, GETUTCDATE());
END
GO
