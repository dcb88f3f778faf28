-- Stage 2 schema (6.10 RTM): receives rows moved from stage 1 ({Stage1DatabaseName}).
-- Batches are separated by GO lines; the schema appliers split on them and run all batches in one transaction.

-- The log server bulk-copies flattened content logs into this table (columns matched by name).
CREATE TABLE [dbo].[FlatLog](
    [Id] BIGINT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_Stage2FlatLog] PRIMARY KEY,
    [Guid] UNIQUEIDENTIFIER NOT NULL,
    [LogTypeName] NVARCHAR(256) NOT NULL,
    [IncidentDateTimeUTC] DATETIME NOT NULL,
    [StartTimeUTC] DATETIME NULL,
    [EndTimeUTC] DATETIME NULL,
    [DurationTicks] BIGINT NULL,
    [Forest] NVARCHAR(256) NULL,
    [Domain] NVARCHAR(256) NULL,
    [ComputerName] NVARCHAR(256) NOT NULL,
    [ApplicationName] NVARCHAR(256) NOT NULL,
    [ApplicationInstanceName] NVARCHAR(256) NOT NULL,
    [LoggedUserName] NVARCHAR(256) NOT NULL,
    [SourceHash] BINARY(32) NOT NULL,
    [DynamicValueXML] NVARCHAR(MAX) NOT NULL,
    [DynamicValueHash] BINARY(32) NOT NULL,
    [ApplicationMetaDataXML] NVARCHAR(MAX) NOT NULL,
    [ApplicationMetaDataHash] BINARY(32) NOT NULL,
    [ItemMetaDataXML] NVARCHAR(MAX) NOT NULL,
    [ItemMetaDataHash] BINARY(32) NOT NULL,
    [ReceivedDateTimeUtc] DATETIME NOT NULL CONSTRAINT [DF_Stage2FlatLog_Received] DEFAULT (GETUTCDATE()))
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
    SET @schemaName = N'Daltemex Log Stage 2';
END
GO
-- Moves up to @batchSize of the oldest rows from the stage 1 database into this one, in one transaction.
CREATE PROCEDURE [dbo].[p_MoveFromStage1]
    @batchSize INT
AS
BEGIN
    SET NOCOUNT ON;
    SET XACT_ABORT ON;
    DECLARE @moved TABLE ([Id] BIGINT PRIMARY KEY);
    BEGIN TRANSACTION;
    INSERT INTO @moved ([Id])
        SELECT TOP(@batchSize) [Id] FROM [{Stage1DatabaseName}].[dbo].[FlatLog] WITH (UPDLOCK, READPAST) ORDER BY [Id];
    INSERT INTO [dbo].[FlatLog] ([Guid], [LogTypeName], [IncidentDateTimeUTC], [StartTimeUTC], [EndTimeUTC], [DurationTicks], [Forest], [Domain], [ComputerName], [ApplicationName], [ApplicationInstanceName], [LoggedUserName], [SourceHash], [DynamicValueXML], [DynamicValueHash], [ApplicationMetaDataXML], [ApplicationMetaDataHash], [ItemMetaDataXML], [ItemMetaDataHash])
        SELECT [Guid], [LogTypeName], [IncidentDateTimeUTC], [StartTimeUTC], [EndTimeUTC], [DurationTicks], [Forest], [Domain], [ComputerName], [ApplicationName], [ApplicationInstanceName], [LoggedUserName], [SourceHash], [DynamicValueXML], [DynamicValueHash], [ApplicationMetaDataXML], [ApplicationMetaDataHash], [ItemMetaDataXML], [ItemMetaDataHash] FROM [{Stage1DatabaseName}].[dbo].[FlatLog] AS s
        WHERE s.[Id] IN (SELECT [Id] FROM @moved) ORDER BY s.[Id];
    DELETE s FROM [{Stage1DatabaseName}].[dbo].[FlatLog] AS s WHERE s.[Id] IN (SELECT [Id] FROM @moved);
    COMMIT TRANSACTION;
    SELECT COUNT(*) AS [MovedRecords] FROM @moved;
END
GO
