-- Log schema (6.10 RTM): the normalized log database, filled from the stage 2 database ({Stage2DatabaseName}).
-- Batches are separated by GO lines; the schema appliers split on them and run all batches in one transaction.

CREATE TABLE [dbo].[MetaDataKey](
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_MetaDataKey] PRIMARY KEY,
    [Name] NVARCHAR(256) NOT NULL CONSTRAINT [UQ_MetaDataKey_Name] UNIQUE)
GO
CREATE TABLE [dbo].[LogType](
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_LogType] PRIMARY KEY,
    [Name] NVARCHAR(256) NOT NULL CONSTRAINT [UQ_LogType_Name] UNIQUE)
GO
CREATE TABLE [dbo].[LoggedUser](
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_LoggedUser] PRIMARY KEY,
    [Name] NVARCHAR(256) NOT NULL CONSTRAINT [UQ_LoggedUser_Name] UNIQUE)
GO
CREATE TABLE [dbo].[Application](
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_Application] PRIMARY KEY,
    [Name] NVARCHAR(256) NOT NULL CONSTRAINT [UQ_Application_Name] UNIQUE)
GO
CREATE TABLE [dbo].[Computer](
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_Computer] PRIMARY KEY,
    [Forest] NVARCHAR(256) NOT NULL,
    [Domain] NVARCHAR(256) NOT NULL,
    [Name] NVARCHAR(256) NOT NULL,
    CONSTRAINT [UQ_Computer] UNIQUE ([Forest], [Domain], [Name]))
GO
CREATE TABLE [dbo].[ApplicationInstance](
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_ApplicationInstance] PRIMARY KEY,
    [ApplicationId] INT NOT NULL CONSTRAINT [FK_ApplicationInstance_Application] REFERENCES [dbo].[Application]([Id]),
    [Name] NVARCHAR(256) NOT NULL,
    CONSTRAINT [UQ_ApplicationInstance] UNIQUE ([ApplicationId], [Name]))
GO
CREATE TABLE [dbo].[Source](
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_Source] PRIMARY KEY,
    [Hash] BINARY(32) NOT NULL CONSTRAINT [UQ_Source_Hash] UNIQUE,
    [ComputerId] INT NOT NULL CONSTRAINT [FK_Source_Computer] REFERENCES [dbo].[Computer]([Id]),
    [LoggedUserId] INT NOT NULL CONSTRAINT [FK_Source_LoggedUser] REFERENCES [dbo].[LoggedUser]([Id]),
    [ApplicationInstanceId] INT NOT NULL CONSTRAINT [FK_Source_ApplicationInstance] REFERENCES [dbo].[ApplicationInstance]([Id]))
GO
CREATE TABLE [dbo].[DynamicColumn](
    [Id] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_DynamicColumn] PRIMARY KEY,
    [LogTypeId] INT NOT NULL CONSTRAINT [FK_DynamicColumn_LogType] REFERENCES [dbo].[LogType]([Id]),
    [Name] NVARCHAR(256) NOT NULL,
    [DataTypeId] INT NOT NULL,
    CONSTRAINT [UQ_DynamicColumn] UNIQUE ([LogTypeId], [Name], [DataTypeId]))
GO
CREATE TABLE [dbo].[DynamicValue](
    [Id] BIGINT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_DynamicValue] PRIMARY KEY,
    [DynamicColumnId] INT NOT NULL CONSTRAINT [FK_DynamicValue_DynamicColumn] REFERENCES [dbo].[DynamicColumn]([Id]),
    [Value] NVARCHAR(MAX) NULL,
    [Hash] BINARY(32) NOT NULL CONSTRAINT [UQ_DynamicValue_Hash] UNIQUE)
GO
CREATE TABLE [dbo].[ApplicationMetaData](
    [Id] BIGINT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_ApplicationMetaData] PRIMARY KEY,
    [MetaDataKeyId] INT NOT NULL CONSTRAINT [FK_ApplicationMetaData_MetaDataKey] REFERENCES [dbo].[MetaDataKey]([Id]),
    [DataTypeId] INT NOT NULL,
    [Value] NVARCHAR(MAX) NULL,
    [Hash] BINARY(32) NOT NULL CONSTRAINT [UQ_ApplicationMetaData_Hash] UNIQUE)
GO
CREATE TABLE [dbo].[ItemMetaData](
    [Id] BIGINT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_ItemMetaData] PRIMARY KEY,
    [MetaDataKeyId] INT NOT NULL CONSTRAINT [FK_ItemMetaData_MetaDataKey] REFERENCES [dbo].[MetaDataKey]([Id]),
    [DataTypeId] INT NOT NULL,
    [Value] NVARCHAR(MAX) NULL,
    [Hash] BINARY(32) NOT NULL CONSTRAINT [UQ_ItemMetaData_Hash] UNIQUE)
GO
CREATE TABLE [dbo].[DynamicValueSet](
    [Id] BIGINT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_DynamicValueSet] PRIMARY KEY,
    [Hash] BINARY(32) NOT NULL CONSTRAINT [UQ_DynamicValueSet_Hash] UNIQUE)
GO
CREATE TABLE [dbo].[DynamicValueSetDynamicValue](
    [DynamicValueSetId] BIGINT NOT NULL CONSTRAINT [FK_DynamicValueSetDynamicValue_Set] REFERENCES [dbo].[DynamicValueSet]([Id]),
    [DynamicValueId] BIGINT NOT NULL CONSTRAINT [FK_DynamicValueSetDynamicValue_Item] REFERENCES [dbo].[DynamicValue]([Id]),
    CONSTRAINT [PK_DynamicValueSetDynamicValue] PRIMARY KEY ([DynamicValueSetId], [DynamicValueId]))
GO
CREATE TABLE [dbo].[ApplicationMetaDataSet](
    [Id] BIGINT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_ApplicationMetaDataSet] PRIMARY KEY,
    [Hash] BINARY(32) NOT NULL CONSTRAINT [UQ_ApplicationMetaDataSet_Hash] UNIQUE)
GO
CREATE TABLE [dbo].[ApplicationMetaDataSetApplicationMetaData](
    [ApplicationMetaDataSetId] BIGINT NOT NULL CONSTRAINT [FK_ApplicationMetaDataSetApplicationMetaData_Set] REFERENCES [dbo].[ApplicationMetaDataSet]([Id]),
    [ApplicationMetaDataId] BIGINT NOT NULL CONSTRAINT [FK_ApplicationMetaDataSetApplicationMetaData_Item] REFERENCES [dbo].[ApplicationMetaData]([Id]),
    CONSTRAINT [PK_ApplicationMetaDataSetApplicationMetaData] PRIMARY KEY ([ApplicationMetaDataSetId], [ApplicationMetaDataId]))
GO
CREATE TABLE [dbo].[ItemMetaDataSet](
    [Id] BIGINT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_ItemMetaDataSet] PRIMARY KEY,
    [Hash] BINARY(32) NOT NULL CONSTRAINT [UQ_ItemMetaDataSet_Hash] UNIQUE)
GO
CREATE TABLE [dbo].[ItemMetaDataSetItemMetaData](
    [ItemMetaDataSetId] BIGINT NOT NULL CONSTRAINT [FK_ItemMetaDataSetItemMetaData_Set] REFERENCES [dbo].[ItemMetaDataSet]([Id]),
    [ItemMetaDataId] BIGINT NOT NULL CONSTRAINT [FK_ItemMetaDataSetItemMetaData_Item] REFERENCES [dbo].[ItemMetaData]([Id]),
    CONSTRAINT [PK_ItemMetaDataSetItemMetaData] PRIMARY KEY ([ItemMetaDataSetId], [ItemMetaDataId]))
GO
CREATE TABLE [dbo].[Log](
    [Id] BIGINT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_Log] PRIMARY KEY,
    [Guid] UNIQUEIDENTIFIER NOT NULL CONSTRAINT [UQ_Log_Guid] UNIQUE,
    [LogTypeId] INT NOT NULL CONSTRAINT [FK_Log_LogType] REFERENCES [dbo].[LogType]([Id]),
    [SourceId] INT NOT NULL CONSTRAINT [FK_Log_Source] REFERENCES [dbo].[Source]([Id]),
    [IncidentDateTimeUTC] DATETIME NOT NULL,
    [StartTimeUTC] DATETIME NULL,
    [EndTimeUTC] DATETIME NULL,
    [DurationTicks] BIGINT NULL,
    [DynamicValueSetId] BIGINT NOT NULL CONSTRAINT [FK_Log_DynamicValueSet] REFERENCES [dbo].[DynamicValueSet]([Id]),
    [ApplicationMetaDataSetId] BIGINT NOT NULL CONSTRAINT [FK_Log_ApplicationMetaDataSet] REFERENCES [dbo].[ApplicationMetaDataSet]([Id]),
    [ItemMetaDataSetId] BIGINT NOT NULL CONSTRAINT [FK_Log_ItemMetaDataSet] REFERENCES [dbo].[ItemMetaDataSet]([Id]),
    [AddedDateTimeUtc] DATETIME NOT NULL CONSTRAINT [DF_Log_Added] DEFAULT (GETUTCDATE()))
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
    SET @schemaName = N'Daltemex Log Normalized Schema';
END
GO
-- Number of a LogKeyValuePairDataType name (the numbers the content-log model stores).
CREATE FUNCTION [dbo].[GetDataTypeID](@name NVARCHAR(64)) RETURNS INT
AS
BEGIN
    RETURN CASE @name
        WHEN N'Unknown' THEN 0
        WHEN N'Integer' THEN 1
        WHEN N'Text' THEN 2
        WHEN N'Boolean' THEN 3
        WHEN N'Double' THEN 4
        WHEN N'ShortInteger' THEN 9
        WHEN N'LongInteger' THEN 12
        WHEN N'Single' THEN 14
        WHEN N'Decimal' THEN 15
        WHEN N'Guid' THEN 27
        WHEN N'TimeSpan' THEN 41
        WHEN N'DateTime' THEN 42
        WHEN N'StringChoice' THEN 68
        WHEN N'SingleChoice' THEN 78
        ELSE 0 END;
END
GO
CREATE FUNCTION [dbo].[GetDataTypeName](@id INT) RETURNS NVARCHAR(64)
AS
BEGIN
    RETURN CASE @id
        WHEN 0 THEN N'Unknown'
        WHEN 1 THEN N'Integer'
        WHEN 2 THEN N'Text'
        WHEN 3 THEN N'Boolean'
        WHEN 4 THEN N'Double'
        WHEN 9 THEN N'ShortInteger'
        WHEN 12 THEN N'LongInteger'
        WHEN 14 THEN N'Single'
        WHEN 15 THEN N'Decimal'
        WHEN 27 THEN N'Guid'
        WHEN 41 THEN N'TimeSpan'
        WHEN 42 THEN N'DateTime'
        WHEN 68 THEN N'StringChoice'
        WHEN 78 THEN N'SingleChoice'
        ELSE N'Unknown' END;
END
GO
-- Ticks (100 ns) of a duration given in parts, as .NET TimeSpan counts them.
CREATE FUNCTION [dbo].[GetTicksFromTimeSpan](@days INT, @hours INT, @minutes INT, @seconds INT, @milliseconds INT) RETURNS BIGINT
AS
BEGIN
    RETURN ((((CAST(@days AS BIGINT) * 24 + @hours) * 60 + @minutes) * 60 + @seconds) * 1000 + @milliseconds) * 10000;
END
GO
-- Ticks rounded to whole milliseconds.
CREATE FUNCTION [dbo].[GetTimeSpanTicksRounded](@ticks BIGINT) RETURNS BIGINT
AS
BEGIN
    RETURN ROUND(@ticks / 10000.0, 0) * 10000;
END
GO
-- Ticks as text in the .NET TimeSpan form [-][d.]hh:mm:ss[.fffffff].
CREATE FUNCTION [dbo].[GetTimeSpanFromTicks](@ticks BIGINT) RETURNS NVARCHAR(32)
AS
BEGIN
    IF @ticks IS NULL RETURN NULL;
    DECLARE @sign NVARCHAR(1) = CASE WHEN @ticks < 0 THEN N'-' ELSE N'' END;
    DECLARE @t BIGINT = ABS(@ticks);
    DECLARE @days BIGINT = @t / 864000000000;
    DECLARE @rest BIGINT = @t % 864000000000;
    DECLARE @fraction BIGINT = @rest % 10000000;
    DECLARE @seconds BIGINT = @rest / 10000000;
    RETURN @sign + CASE WHEN @days > 0 THEN CAST(@days AS NVARCHAR(20)) + N'.' ELSE N'' END
        + RIGHT(N'0' + CAST(@seconds / 3600 AS NVARCHAR(2)), 2) + N':'
        + RIGHT(N'0' + CAST((@seconds / 60) % 60 AS NVARCHAR(2)), 2) + N':'
        + RIGHT(N'0' + CAST(@seconds % 60 AS NVARCHAR(2)), 2)
        + CASE WHEN @fraction > 0 THEN N'.' + RIGHT(N'000000' + CAST(@fraction AS NVARCHAR(7)), 7) ELSE N'' END;
END
GO
CREATE FUNCTION [dbo].[GetErrorMessage](@number INT, @severity INT, @state INT, @procedure NVARCHAR(128), @line INT, @message NVARCHAR(4000)) RETURNS NVARCHAR(4000)
AS
BEGIN
    RETURN N'Error ' + CAST(@number AS NVARCHAR(12)) + N', Severity ' + CAST(@severity AS NVARCHAR(12))
        + N', State ' + CAST(@state AS NVARCHAR(12)) + N', Procedure ' + ISNULL(@procedure, N'-')
        + N', Line ' + CAST(@line AS NVARCHAR(12)) + N': ' + ISNULL(@message, N'');
END
GO
-- Prints the error being handled; call it inside a CATCH block.
CREATE PROCEDURE [dbo].[p_PrintError]
AS
BEGIN
    SET NOCOUNT ON;
    PRINT [dbo].[GetErrorMessage](ERROR_NUMBER(), ERROR_SEVERITY(), ERROR_STATE(), ERROR_PROCEDURE(), ERROR_LINE(), ERROR_MESSAGE());
END
GO
-- Id of the named MetaDataKey, added when unknown.
CREATE PROCEDURE [dbo].[p_GetMetaDataKeyID]
    @name NVARCHAR(256), @id INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @id = NULL;
    SELECT @id = [Id] FROM [dbo].[MetaDataKey] WITH (UPDLOCK, HOLDLOCK) WHERE [Name] = @name;
    IF @id IS NULL
    BEGIN
        INSERT INTO [dbo].[MetaDataKey] ([Name]) VALUES (@name);
        SET @id = SCOPE_IDENTITY();
    END
END
GO
-- Id of the named LogType, added when unknown.
CREATE PROCEDURE [dbo].[p_GetLogTypeID]
    @name NVARCHAR(256), @id INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @id = NULL;
    SELECT @id = [Id] FROM [dbo].[LogType] WITH (UPDLOCK, HOLDLOCK) WHERE [Name] = @name;
    IF @id IS NULL
    BEGIN
        INSERT INTO [dbo].[LogType] ([Name]) VALUES (@name);
        SET @id = SCOPE_IDENTITY();
    END
END
GO
-- Id of the named LoggedUser, added when unknown.
CREATE PROCEDURE [dbo].[p_GetLoggedUserID]
    @name NVARCHAR(256), @id INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @id = NULL;
    SELECT @id = [Id] FROM [dbo].[LoggedUser] WITH (UPDLOCK, HOLDLOCK) WHERE [Name] = @name;
    IF @id IS NULL
    BEGIN
        INSERT INTO [dbo].[LoggedUser] ([Name]) VALUES (@name);
        SET @id = SCOPE_IDENTITY();
    END
END
GO
-- Id of the named Application, added when unknown.
CREATE PROCEDURE [dbo].[p_GetApplicationID]
    @name NVARCHAR(256), @id INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @id = NULL;
    SELECT @id = [Id] FROM [dbo].[Application] WITH (UPDLOCK, HOLDLOCK) WHERE [Name] = @name;
    IF @id IS NULL
    BEGIN
        INSERT INTO [dbo].[Application] ([Name]) VALUES (@name);
        SET @id = SCOPE_IDENTITY();
    END
END
GO
CREATE PROCEDURE [dbo].[p_GetComputerID]
    @forest NVARCHAR(256), @domain NVARCHAR(256), @name NVARCHAR(256), @id INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @id = NULL;
    SELECT @id = [Id] FROM [dbo].[Computer] WITH (UPDLOCK, HOLDLOCK)
    WHERE [Forest] = ISNULL(@forest, N'') AND [Domain] = ISNULL(@domain, N'') AND [Name] = @name;
    IF @id IS NULL
    BEGIN
        INSERT INTO [dbo].[Computer] ([Forest], [Domain], [Name]) VALUES (ISNULL(@forest, N''), ISNULL(@domain, N''), @name);
        SET @id = SCOPE_IDENTITY();
    END
END
GO
CREATE PROCEDURE [dbo].[p_GetApplicationInstanceID2]
    @applicationId INT, @name NVARCHAR(256), @id INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @id = NULL;
    SELECT @id = [Id] FROM [dbo].[ApplicationInstance] WITH (UPDLOCK, HOLDLOCK) WHERE [ApplicationId] = @applicationId AND [Name] = @name;
    IF @id IS NULL
    BEGIN
        INSERT INTO [dbo].[ApplicationInstance] ([ApplicationId], [Name]) VALUES (@applicationId, @name);
        SET @id = SCOPE_IDENTITY();
    END
END
GO
CREATE PROCEDURE [dbo].[p_GetApplicationInstanceID]
    @applicationName NVARCHAR(256), @name NVARCHAR(256), @id INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @applicationId INT;
    EXEC [dbo].[p_GetApplicationID] @applicationName, @applicationId OUTPUT;
    EXEC [dbo].[p_GetApplicationInstanceID2] @applicationId, @name, @id OUTPUT;
END
GO
CREATE PROCEDURE [dbo].[p_GetSourceID2]
    @hash BINARY(32), @computerId INT, @loggedUserId INT, @applicationInstanceId INT, @id INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @id = NULL;
    SELECT @id = [Id] FROM [dbo].[Source] WITH (UPDLOCK, HOLDLOCK) WHERE [Hash] = @hash;
    IF @id IS NULL
    BEGIN
        INSERT INTO [dbo].[Source] ([Hash], [ComputerId], [LoggedUserId], [ApplicationInstanceId]) VALUES (@hash, @computerId, @loggedUserId, @applicationInstanceId);
        SET @id = SCOPE_IDENTITY();
    END
END
GO
CREATE PROCEDURE [dbo].[p_GetSourceID]
    @forest NVARCHAR(256), @domain NVARCHAR(256), @computerName NVARCHAR(256), @applicationName NVARCHAR(256),
    @applicationInstanceName NVARCHAR(256), @loggedUserName NVARCHAR(256), @hash BINARY(32), @id INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @computerId INT, @loggedUserId INT, @applicationInstanceId INT;
    EXEC [dbo].[p_GetComputerID] @forest, @domain, @computerName, @computerId OUTPUT;
    EXEC [dbo].[p_GetLoggedUserID] @loggedUserName, @loggedUserId OUTPUT;
    EXEC [dbo].[p_GetApplicationInstanceID] @applicationName, @applicationInstanceName, @applicationInstanceId OUTPUT;
    EXEC [dbo].[p_GetSourceID2] @hash, @computerId, @loggedUserId, @applicationInstanceId, @id OUTPUT;
END
GO
CREATE PROCEDURE [dbo].[p_GetDynamicColumnID2]
    @logTypeId INT, @name NVARCHAR(256), @dataTypeId INT, @id INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @id = NULL;
    SELECT @id = [Id] FROM [dbo].[DynamicColumn] WITH (UPDLOCK, HOLDLOCK) WHERE [LogTypeId] = @logTypeId AND [Name] = @name AND [DataTypeId] = @dataTypeId;
    IF @id IS NULL
    BEGIN
        INSERT INTO [dbo].[DynamicColumn] ([LogTypeId], [Name], [DataTypeId]) VALUES (@logTypeId, @name, @dataTypeId);
        SET @id = SCOPE_IDENTITY();
    END
END
GO
CREATE PROCEDURE [dbo].[p_GetDynamicColumnID]
    @logTypeName NVARCHAR(256), @name NVARCHAR(256), @dataTypeName NVARCHAR(64), @id INT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @logTypeId INT, @dataTypeId INT = [dbo].[GetDataTypeID](@dataTypeName);
    EXEC [dbo].[p_GetLogTypeID] @logTypeName, @logTypeId OUTPUT;
    EXEC [dbo].[p_GetDynamicColumnID2] @logTypeId, @name, @dataTypeId, @id OUTPUT;
END
GO
CREATE PROCEDURE [dbo].[p_GetDynamicColumnDataType]
    @dynamicColumnId INT, @dataTypeName NVARCHAR(64) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @dataTypeName = NULL;
    SELECT @dataTypeName = [dbo].[GetDataTypeName]([DataTypeId]) FROM [dbo].[DynamicColumn] WHERE [Id] = @dynamicColumnId;
END
GO
CREATE PROCEDURE [dbo].[p_GetDynamicValueID2]
    @dynamicColumnId INT, @value NVARCHAR(MAX), @hash BINARY(32), @id BIGINT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @id = NULL;
    SELECT @id = [Id] FROM [dbo].[DynamicValue] WITH (UPDLOCK, HOLDLOCK) WHERE [Hash] = @hash;
    IF @id IS NULL
    BEGIN
        INSERT INTO [dbo].[DynamicValue] ([DynamicColumnId], [Value], [Hash]) VALUES (@dynamicColumnId, @value, @hash);
        SET @id = SCOPE_IDENTITY();
    END
END
GO
CREATE PROCEDURE [dbo].[p_GetDynamicValueID]
    @logTypeName NVARCHAR(256), @name NVARCHAR(256), @dataTypeName NVARCHAR(64), @value NVARCHAR(MAX), @hash BINARY(32), @id BIGINT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @dynamicColumnId INT;
    EXEC [dbo].[p_GetDynamicColumnID] @logTypeName, @name, @dataTypeName, @dynamicColumnId OUTPUT;
    EXEC [dbo].[p_GetDynamicValueID2] @dynamicColumnId, @value, @hash, @id OUTPUT;
END
GO
CREATE PROCEDURE [dbo].[p_GetApplicationMetaDataID2]
    @metaDataKeyId INT, @dataTypeId INT, @value NVARCHAR(MAX), @hash BINARY(32), @id BIGINT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @id = NULL;
    SELECT @id = [Id] FROM [dbo].[ApplicationMetaData] WITH (UPDLOCK, HOLDLOCK) WHERE [Hash] = @hash;
    IF @id IS NULL
    BEGIN
        INSERT INTO [dbo].[ApplicationMetaData] ([MetaDataKeyId], [DataTypeId], [Value], [Hash]) VALUES (@metaDataKeyId, @dataTypeId, @value, @hash);
        SET @id = SCOPE_IDENTITY();
    END
END
GO
CREATE PROCEDURE [dbo].[p_GetApplicationMetaDataID]
    @name NVARCHAR(256), @dataTypeName NVARCHAR(64), @value NVARCHAR(MAX), @hash BINARY(32), @id BIGINT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @metaDataKeyId INT, @dataTypeId INT = [dbo].[GetDataTypeID](@dataTypeName);
    EXEC [dbo].[p_GetMetaDataKeyID] @name, @metaDataKeyId OUTPUT;
    EXEC [dbo].[p_GetApplicationMetaDataID2] @metaDataKeyId, @dataTypeId, @value, @hash, @id OUTPUT;
END
GO
CREATE PROCEDURE [dbo].[p_GetItemMetaDataID2]
    @metaDataKeyId INT, @dataTypeId INT, @value NVARCHAR(MAX), @hash BINARY(32), @id BIGINT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @id = NULL;
    SELECT @id = [Id] FROM [dbo].[ItemMetaData] WITH (UPDLOCK, HOLDLOCK) WHERE [Hash] = @hash;
    IF @id IS NULL
    BEGIN
        INSERT INTO [dbo].[ItemMetaData] ([MetaDataKeyId], [DataTypeId], [Value], [Hash]) VALUES (@metaDataKeyId, @dataTypeId, @value, @hash);
        SET @id = SCOPE_IDENTITY();
    END
END
GO
CREATE PROCEDURE [dbo].[p_GetItemMetaDataID]
    @name NVARCHAR(256), @dataTypeName NVARCHAR(64), @value NVARCHAR(MAX), @hash BINARY(32), @id BIGINT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @metaDataKeyId INT, @dataTypeId INT = [dbo].[GetDataTypeID](@dataTypeName);
    EXEC [dbo].[p_GetMetaDataKeyID] @name, @metaDataKeyId OUTPUT;
    EXEC [dbo].[p_GetItemMetaDataID2] @metaDataKeyId, @dataTypeId, @value, @hash, @id OUTPUT;
END
GO
-- Id of the dynamic-value set with this hash; a new set is built from its XML (the log server's DynamicValueXML).
CREATE PROCEDURE [dbo].[p_InsertDynamicValueSet]
    @logTypeName NVARCHAR(256), @hash BINARY(32), @xml NVARCHAR(MAX), @id BIGINT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @id = NULL;
    SELECT @id = [Id] FROM [dbo].[DynamicValueSet] WITH (UPDLOCK, HOLDLOCK) WHERE [Hash] = @hash;
    IF @id IS NOT NULL RETURN;
    DECLARE @logTypeId INT;
    EXEC [dbo].[p_GetLogTypeID] @logTypeName, @logTypeId OUTPUT;
    DECLARE @items TABLE ([Name] NVARCHAR(256) NOT NULL, [DataTypeId] INT NOT NULL, [Value] NVARCHAR(MAX) NULL, [Hash] BINARY(32) NOT NULL);
    -- <anyRoot><KeyValuePair><Name/><Value/><DataType/><Hash>64 hex digits</Hash></KeyValuePair>...</anyRoot>
    INSERT INTO @items ([Name], [DataTypeId], [Value], [Hash])
    SELECT n.value('(Name/text())[1]', 'NVARCHAR(256)'),
           [dbo].[GetDataTypeID](n.value('(DataType/text())[1]', 'NVARCHAR(64)')),
           n.value('(Value/text())[1]', 'NVARCHAR(MAX)'),
           CONVERT(BINARY(32), n.value('(Hash/text())[1]', 'VARCHAR(64)'), 2)
    FROM (SELECT CAST(@xml AS XML) AS x) AS d CROSS APPLY d.x.nodes('/*/KeyValuePair') AS t(n);
    INSERT INTO [dbo].[DynamicColumn] ([LogTypeId], [Name], [DataTypeId])
    SELECT DISTINCT @logTypeId, i.[Name], i.[DataTypeId] FROM @items AS i
    WHERE NOT EXISTS (SELECT 1 FROM [dbo].[DynamicColumn] AS c WHERE c.[LogTypeId] = @logTypeId AND c.[Name] = i.[Name] AND c.[DataTypeId] = i.[DataTypeId]);
    INSERT INTO [dbo].[DynamicValue] ([DynamicColumnId], [Value], [Hash])
    SELECT MIN(c.[Id]), MAX(i.[Value]), i.[Hash] FROM @items AS i
    INNER JOIN [dbo].[DynamicColumn] AS c ON c.[LogTypeId] = @logTypeId AND c.[Name] = i.[Name] AND c.[DataTypeId] = i.[DataTypeId]
    WHERE NOT EXISTS (SELECT 1 FROM [dbo].[DynamicValue] AS v WHERE v.[Hash] = i.[Hash])
    GROUP BY i.[Hash];
    INSERT INTO [dbo].[DynamicValueSet] ([Hash]) VALUES (@hash);
    SET @id = SCOPE_IDENTITY();
    INSERT INTO [dbo].[DynamicValueSetDynamicValue] ([DynamicValueSetId], [DynamicValueId])
    SELECT DISTINCT @id, v.[Id] FROM @items AS i INNER JOIN [dbo].[DynamicValue] AS v ON v.[Hash] = i.[Hash];
END
GO
-- Id of the ApplicationMetaData set with this hash; a new set is built from its XML.
CREATE PROCEDURE [dbo].[p_InsertApplicationMetaDataSet]
    @hash BINARY(32), @xml NVARCHAR(MAX), @id BIGINT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @id = NULL;
    SELECT @id = [Id] FROM [dbo].[ApplicationMetaDataSet] WITH (UPDLOCK, HOLDLOCK) WHERE [Hash] = @hash;
    IF @id IS NOT NULL RETURN;
    DECLARE @items TABLE ([Name] NVARCHAR(256) NOT NULL, [DataTypeId] INT NOT NULL, [Value] NVARCHAR(MAX) NULL, [Hash] BINARY(32) NOT NULL);
    -- <anyRoot><KeyValuePair><Name/><Value/><DataType/><Hash>64 hex digits</Hash></KeyValuePair>...</anyRoot>
    INSERT INTO @items ([Name], [DataTypeId], [Value], [Hash])
    SELECT n.value('(Name/text())[1]', 'NVARCHAR(256)'),
           [dbo].[GetDataTypeID](n.value('(DataType/text())[1]', 'NVARCHAR(64)')),
           n.value('(Value/text())[1]', 'NVARCHAR(MAX)'),
           CONVERT(BINARY(32), n.value('(Hash/text())[1]', 'VARCHAR(64)'), 2)
    FROM (SELECT CAST(@xml AS XML) AS x) AS d CROSS APPLY d.x.nodes('/*/KeyValuePair') AS t(n);
    INSERT INTO [dbo].[MetaDataKey] ([Name])
    SELECT DISTINCT i.[Name] FROM @items AS i WHERE NOT EXISTS (SELECT 1 FROM [dbo].[MetaDataKey] AS k WHERE k.[Name] = i.[Name]);
    INSERT INTO [dbo].[ApplicationMetaData] ([MetaDataKeyId], [DataTypeId], [Value], [Hash])
    SELECT MIN(k.[Id]), MIN(i.[DataTypeId]), MAX(i.[Value]), i.[Hash] FROM @items AS i
    INNER JOIN [dbo].[MetaDataKey] AS k ON k.[Name] = i.[Name]
    WHERE NOT EXISTS (SELECT 1 FROM [dbo].[ApplicationMetaData] AS m WHERE m.[Hash] = i.[Hash])
    GROUP BY i.[Hash];
    INSERT INTO [dbo].[ApplicationMetaDataSet] ([Hash]) VALUES (@hash);
    SET @id = SCOPE_IDENTITY();
    INSERT INTO [dbo].[ApplicationMetaDataSetApplicationMetaData] ([ApplicationMetaDataSetId], [ApplicationMetaDataId])
    SELECT DISTINCT @id, m.[Id] FROM @items AS i INNER JOIN [dbo].[ApplicationMetaData] AS m ON m.[Hash] = i.[Hash];
END
GO
-- Id of the ItemMetaData set with this hash; a new set is built from its XML.
CREATE PROCEDURE [dbo].[p_InsertItemMetaDataSet]
    @hash BINARY(32), @xml NVARCHAR(MAX), @id BIGINT OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @id = NULL;
    SELECT @id = [Id] FROM [dbo].[ItemMetaDataSet] WITH (UPDLOCK, HOLDLOCK) WHERE [Hash] = @hash;
    IF @id IS NOT NULL RETURN;
    DECLARE @items TABLE ([Name] NVARCHAR(256) NOT NULL, [DataTypeId] INT NOT NULL, [Value] NVARCHAR(MAX) NULL, [Hash] BINARY(32) NOT NULL);
    -- <anyRoot><KeyValuePair><Name/><Value/><DataType/><Hash>64 hex digits</Hash></KeyValuePair>...</anyRoot>
    INSERT INTO @items ([Name], [DataTypeId], [Value], [Hash])
    SELECT n.value('(Name/text())[1]', 'NVARCHAR(256)'),
           [dbo].[GetDataTypeID](n.value('(DataType/text())[1]', 'NVARCHAR(64)')),
           n.value('(Value/text())[1]', 'NVARCHAR(MAX)'),
           CONVERT(BINARY(32), n.value('(Hash/text())[1]', 'VARCHAR(64)'), 2)
    FROM (SELECT CAST(@xml AS XML) AS x) AS d CROSS APPLY d.x.nodes('/*/KeyValuePair') AS t(n);
    INSERT INTO [dbo].[MetaDataKey] ([Name])
    SELECT DISTINCT i.[Name] FROM @items AS i WHERE NOT EXISTS (SELECT 1 FROM [dbo].[MetaDataKey] AS k WHERE k.[Name] = i.[Name]);
    INSERT INTO [dbo].[ItemMetaData] ([MetaDataKeyId], [DataTypeId], [Value], [Hash])
    SELECT MIN(k.[Id]), MIN(i.[DataTypeId]), MAX(i.[Value]), i.[Hash] FROM @items AS i
    INNER JOIN [dbo].[MetaDataKey] AS k ON k.[Name] = i.[Name]
    WHERE NOT EXISTS (SELECT 1 FROM [dbo].[ItemMetaData] AS m WHERE m.[Hash] = i.[Hash])
    GROUP BY i.[Hash];
    INSERT INTO [dbo].[ItemMetaDataSet] ([Hash]) VALUES (@hash);
    SET @id = SCOPE_IDENTITY();
    INSERT INTO [dbo].[ItemMetaDataSetItemMetaData] ([ItemMetaDataSetId], [ItemMetaDataId])
    SELECT DISTINCT @id, m.[Id] FROM @items AS i INNER JOIN [dbo].[ItemMetaData] AS m ON m.[Hash] = i.[Hash];
END
GO
-- Builds every DynamicValue set that rows waiting in the stage 2 database use and this database lacks.
CREATE PROCEDURE [dbo].[p_InsertDynamicValueSets]
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @hash BINARY(32), @xml NVARCHAR(MAX), @logTypeName NVARCHAR(256), @id BIGINT;
    DECLARE sets CURSOR LOCAL FAST_FORWARD FOR
        SELECT f.[DynamicValueHash], MAX(f.[DynamicValueXML]), MAX(f.[LogTypeName]) FROM [{Stage2DatabaseName}].[dbo].[FlatLog] AS f
        WHERE NOT EXISTS (SELECT 1 FROM [dbo].[DynamicValueSet] AS s WHERE s.[Hash] = f.[DynamicValueHash])
        GROUP BY f.[DynamicValueHash], f.[LogTypeName];
    OPEN sets;
    FETCH NEXT FROM sets INTO @hash, @xml, @logTypeName;
    WHILE @@FETCH_STATUS = 0
    BEGIN
        EXEC [dbo].[p_InsertDynamicValueSet] @logTypeName, @hash, @xml, @id OUTPUT;
        FETCH NEXT FROM sets INTO @hash, @xml, @logTypeName;
    END
    CLOSE sets;
    DEALLOCATE sets;
END
GO
-- Builds every ApplicationMetaData set that rows waiting in the stage 2 database use and this database lacks.
CREATE PROCEDURE [dbo].[p_InsertApplicationMetaDataSets]
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @hash BINARY(32), @xml NVARCHAR(MAX), @logTypeName NVARCHAR(256), @id BIGINT;
    DECLARE sets CURSOR LOCAL FAST_FORWARD FOR
        SELECT f.[ApplicationMetaDataHash], MAX(f.[ApplicationMetaDataXML]), MAX(f.[LogTypeName]) FROM [{Stage2DatabaseName}].[dbo].[FlatLog] AS f
        WHERE NOT EXISTS (SELECT 1 FROM [dbo].[ApplicationMetaDataSet] AS s WHERE s.[Hash] = f.[ApplicationMetaDataHash])
        GROUP BY f.[ApplicationMetaDataHash];
    OPEN sets;
    FETCH NEXT FROM sets INTO @hash, @xml, @logTypeName;
    WHILE @@FETCH_STATUS = 0
    BEGIN
        EXEC [dbo].[p_InsertApplicationMetaDataSet] @hash, @xml, @id OUTPUT;
        FETCH NEXT FROM sets INTO @hash, @xml, @logTypeName;
    END
    CLOSE sets;
    DEALLOCATE sets;
END
GO
-- Builds every ItemMetaData set that rows waiting in the stage 2 database use and this database lacks.
CREATE PROCEDURE [dbo].[p_InsertItemMetaDataSets]
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @hash BINARY(32), @xml NVARCHAR(MAX), @logTypeName NVARCHAR(256), @id BIGINT;
    DECLARE sets CURSOR LOCAL FAST_FORWARD FOR
        SELECT f.[ItemMetaDataHash], MAX(f.[ItemMetaDataXML]), MAX(f.[LogTypeName]) FROM [{Stage2DatabaseName}].[dbo].[FlatLog] AS f
        WHERE NOT EXISTS (SELECT 1 FROM [dbo].[ItemMetaDataSet] AS s WHERE s.[Hash] = f.[ItemMetaDataHash])
        GROUP BY f.[ItemMetaDataHash];
    OPEN sets;
    FETCH NEXT FROM sets INTO @hash, @xml, @logTypeName;
    WHILE @@FETCH_STATUS = 0
    BEGIN
        EXEC [dbo].[p_InsertItemMetaDataSet] @hash, @xml, @id OUTPUT;
        FETCH NEXT FROM sets INTO @hash, @xml, @logTypeName;
    END
    CLOSE sets;
    DEALLOCATE sets;
END
GO
-- Adds the computers, users, applications, instances and sources of the rows waiting in the stage 2 database.
CREATE PROCEDURE [dbo].[p_InsertSources]
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO [dbo].[Computer] ([Forest], [Domain], [Name])
    SELECT DISTINCT ISNULL(f.[Forest], N''), ISNULL(f.[Domain], N''), f.[ComputerName] FROM [{Stage2DatabaseName}].[dbo].[FlatLog] AS f
    WHERE NOT EXISTS (SELECT 1 FROM [dbo].[Computer] AS c WHERE c.[Forest] = ISNULL(f.[Forest], N'') AND c.[Domain] = ISNULL(f.[Domain], N'') AND c.[Name] = f.[ComputerName]);
    INSERT INTO [dbo].[LoggedUser] ([Name])
    SELECT DISTINCT f.[LoggedUserName] FROM [{Stage2DatabaseName}].[dbo].[FlatLog] AS f
    WHERE NOT EXISTS (SELECT 1 FROM [dbo].[LoggedUser] AS u WHERE u.[Name] = f.[LoggedUserName]);
    INSERT INTO [dbo].[Application] ([Name])
    SELECT DISTINCT f.[ApplicationName] FROM [{Stage2DatabaseName}].[dbo].[FlatLog] AS f
    WHERE NOT EXISTS (SELECT 1 FROM [dbo].[Application] AS a WHERE a.[Name] = f.[ApplicationName]);
    INSERT INTO [dbo].[ApplicationInstance] ([ApplicationId], [Name])
    SELECT DISTINCT a.[Id], f.[ApplicationInstanceName] FROM [{Stage2DatabaseName}].[dbo].[FlatLog] AS f
    INNER JOIN [dbo].[Application] AS a ON a.[Name] = f.[ApplicationName]
    WHERE NOT EXISTS (SELECT 1 FROM [dbo].[ApplicationInstance] AS i WHERE i.[ApplicationId] = a.[Id] AND i.[Name] = f.[ApplicationInstanceName]);
    INSERT INTO [dbo].[Source] ([Hash], [ComputerId], [LoggedUserId], [ApplicationInstanceId])
    SELECT f.[SourceHash], MIN(c.[Id]), MIN(u.[Id]), MIN(i.[Id]) FROM [{Stage2DatabaseName}].[dbo].[FlatLog] AS f
    INNER JOIN [dbo].[Computer] AS c ON c.[Forest] = ISNULL(f.[Forest], N'') AND c.[Domain] = ISNULL(f.[Domain], N'') AND c.[Name] = f.[ComputerName]
    INNER JOIN [dbo].[LoggedUser] AS u ON u.[Name] = f.[LoggedUserName]
    INNER JOIN [dbo].[Application] AS a ON a.[Name] = f.[ApplicationName]
    INNER JOIN [dbo].[ApplicationInstance] AS i ON i.[ApplicationId] = a.[Id] AND i.[Name] = f.[ApplicationInstanceName]
    WHERE NOT EXISTS (SELECT 1 FROM [dbo].[Source] AS s WHERE s.[Hash] = f.[SourceHash])
    GROUP BY f.[SourceHash];
END
GO
CREATE VIEW [dbo].[v_MetaDataKey] AS SELECT [Id], [Name] FROM [dbo].[MetaDataKey]
GO
CREATE VIEW [dbo].[v_Source] AS
SELECT s.[Id], s.[Hash], c.[Forest], c.[Domain], c.[Name] AS [ComputerName], a.[Name] AS [ApplicationName],
       i.[Name] AS [ApplicationInstanceName], u.[Name] AS [LoggedUserName]
FROM [dbo].[Source] AS s
INNER JOIN [dbo].[Computer] AS c ON c.[Id] = s.[ComputerId]
INNER JOIN [dbo].[LoggedUser] AS u ON u.[Id] = s.[LoggedUserId]
INNER JOIN [dbo].[ApplicationInstance] AS i ON i.[Id] = s.[ApplicationInstanceId]
INNER JOIN [dbo].[Application] AS a ON a.[Id] = i.[ApplicationId]
GO
CREATE VIEW [dbo].[v_DynamicColumn] AS
SELECT c.[Id], t.[Name] AS [LogTypeName], c.[Name], [dbo].[GetDataTypeName](c.[DataTypeId]) AS [DataTypeName]
FROM [dbo].[DynamicColumn] AS c INNER JOIN [dbo].[LogType] AS t ON t.[Id] = c.[LogTypeId]
GO
CREATE VIEW [dbo].[v_DynamicValue] AS
SELECT v.[Id], c.[LogTypeName], c.[Name], c.[DataTypeName], v.[Value], v.[Hash]
FROM [dbo].[DynamicValue] AS v INNER JOIN [dbo].[v_DynamicColumn] AS c ON c.[Id] = v.[DynamicColumnId]
GO
CREATE VIEW [dbo].[v_DynamicValueSet] AS
SELECT s.[Id] AS [DynamicValueSetId], s.[Hash] AS [SetHash], v.[Id] AS [DynamicValueId], v.[LogTypeName], v.[Name], v.[DataTypeName], v.[Value]
FROM [dbo].[DynamicValueSet] AS s
INNER JOIN [dbo].[DynamicValueSetDynamicValue] AS sv ON sv.[DynamicValueSetId] = s.[Id]
INNER JOIN [dbo].[v_DynamicValue] AS v ON v.[Id] = sv.[DynamicValueId]
GO
CREATE VIEW [dbo].[v_ApplicationMetaData] AS
SELECT m.[Id], k.[Name], [dbo].[GetDataTypeName](m.[DataTypeId]) AS [DataTypeName], m.[Value], m.[Hash]
FROM [dbo].[ApplicationMetaData] AS m INNER JOIN [dbo].[MetaDataKey] AS k ON k.[Id] = m.[MetaDataKeyId]
GO
CREATE VIEW [dbo].[v_ApplicationMetaDataSet] AS
SELECT s.[Id] AS [ApplicationMetaDataSetId], s.[Hash] AS [SetHash], m.[Id] AS [ApplicationMetaDataId], m.[Name], m.[DataTypeName], m.[Value]
FROM [dbo].[ApplicationMetaDataSet] AS s
INNER JOIN [dbo].[ApplicationMetaDataSetApplicationMetaData] AS sm ON sm.[ApplicationMetaDataSetId] = s.[Id]
INNER JOIN [dbo].[v_ApplicationMetaData] AS m ON m.[Id] = sm.[ApplicationMetaDataId]
GO
CREATE VIEW [dbo].[v_ItemMetaData] AS
SELECT m.[Id], k.[Name], [dbo].[GetDataTypeName](m.[DataTypeId]) AS [DataTypeName], m.[Value], m.[Hash]
FROM [dbo].[ItemMetaData] AS m INNER JOIN [dbo].[MetaDataKey] AS k ON k.[Id] = m.[MetaDataKeyId]
GO
CREATE VIEW [dbo].[v_ItemMetaDataSet] AS
SELECT s.[Id] AS [ItemMetaDataSetId], s.[Hash] AS [SetHash], m.[Id] AS [ItemMetaDataId], m.[Name], m.[DataTypeName], m.[Value]
FROM [dbo].[ItemMetaDataSet] AS s
INNER JOIN [dbo].[ItemMetaDataSetItemMetaData] AS sm ON sm.[ItemMetaDataSetId] = s.[Id]
INNER JOIN [dbo].[v_ItemMetaData] AS m ON m.[Id] = sm.[ItemMetaDataId]
GO
CREATE VIEW [dbo].[v_Log] AS
SELECT l.[Id], l.[Guid], t.[Name] AS [LogTypeName], l.[IncidentDateTimeUTC], l.[StartTimeUTC], l.[EndTimeUTC], l.[DurationTicks],
       [dbo].[GetTimeSpanFromTicks](l.[DurationTicks]) AS [Duration], s.[Forest], s.[Domain], s.[ComputerName], s.[ApplicationName],
       s.[ApplicationInstanceName], s.[LoggedUserName], l.[DynamicValueSetId], l.[ApplicationMetaDataSetId], l.[ItemMetaDataSetId], l.[AddedDateTimeUtc]
FROM [dbo].[Log] AS l
INNER JOIN [dbo].[LogType] AS t ON t.[Id] = l.[LogTypeId]
INNER JOIN [dbo].[v_Source] AS s ON s.[Id] = l.[SourceId]
GO
CREATE VIEW [dbo].[v_RecordCount] AS
SELECT N'Log' AS [TableName], COUNT_BIG(*) AS [RecordCount] FROM [dbo].[Log]
UNION ALL SELECT N'Source', COUNT_BIG(*) FROM [dbo].[Source]
UNION ALL SELECT N'DynamicValue', COUNT_BIG(*) FROM [dbo].[DynamicValue]
UNION ALL SELECT N'DynamicValueSet', COUNT_BIG(*) FROM [dbo].[DynamicValueSet]
UNION ALL SELECT N'ApplicationMetaData', COUNT_BIG(*) FROM [dbo].[ApplicationMetaData]
UNION ALL SELECT N'ApplicationMetaDataSet', COUNT_BIG(*) FROM [dbo].[ApplicationMetaDataSet]
UNION ALL SELECT N'ItemMetaData', COUNT_BIG(*) FROM [dbo].[ItemMetaData]
UNION ALL SELECT N'ItemMetaDataSet', COUNT_BIG(*) FROM [dbo].[ItemMetaDataSet]
GO
-- Schema name and latest version of this database.
CREATE VIEW [dbo].[Information] AS
SELECT TOP(1) N'Daltemex Log Normalized Schema' AS [SchemaName], [Major], [Minor], [Build], [Revision], [AppliedDateTimeUtc]
FROM [dbo].[Version] ORDER BY [Id] DESC
GO
-- Moves up to @batchSize rows from the stage 2 database ({Stage2DatabaseName}) into the normalized tables, in one transaction.
CREATE PROCEDURE [dbo].[p_MoveFromStage2]
    @batchSize INT
AS
BEGIN
    SET NOCOUNT ON;
    SET XACT_ABORT ON;
    BEGIN TRY
        BEGIN TRANSACTION;
        INSERT INTO [dbo].[LogType] ([Name])
        SELECT DISTINCT f.[LogTypeName] FROM [{Stage2DatabaseName}].[dbo].[FlatLog] AS f
        WHERE NOT EXISTS (SELECT 1 FROM [dbo].[LogType] AS t WHERE t.[Name] = f.[LogTypeName]);
        EXEC [dbo].[p_InsertSources];
        EXEC [dbo].[p_InsertDynamicValueSets];
        EXEC [dbo].[p_InsertApplicationMetaDataSets];
        EXEC [dbo].[p_InsertItemMetaDataSets];
        DECLARE @moved TABLE ([Id] BIGINT PRIMARY KEY);
        INSERT INTO @moved ([Id]) SELECT TOP(@batchSize) [Id] FROM [{Stage2DatabaseName}].[dbo].[FlatLog] ORDER BY [Id];
        INSERT INTO [dbo].[Log] ([Guid], [LogTypeId], [SourceId], [IncidentDateTimeUTC], [StartTimeUTC], [EndTimeUTC], [DurationTicks], [DynamicValueSetId], [ApplicationMetaDataSetId], [ItemMetaDataSetId])
        SELECT f.[Guid], t.[Id], s.[Id], f.[IncidentDateTimeUTC], f.[StartTimeUTC], f.[EndTimeUTC], f.[DurationTicks], dv.[Id], am.[Id], im.[Id]
        FROM [{Stage2DatabaseName}].[dbo].[FlatLog] AS f
        INNER JOIN @moved AS m ON m.[Id] = f.[Id]
        INNER JOIN [dbo].[LogType] AS t ON t.[Name] = f.[LogTypeName]
        INNER JOIN [dbo].[Source] AS s ON s.[Hash] = f.[SourceHash]
        INNER JOIN [dbo].[DynamicValueSet] AS dv ON dv.[Hash] = f.[DynamicValueHash]
        INNER JOIN [dbo].[ApplicationMetaDataSet] AS am ON am.[Hash] = f.[ApplicationMetaDataHash]
        INNER JOIN [dbo].[ItemMetaDataSet] AS im ON im.[Hash] = f.[ItemMetaDataHash]
        WHERE NOT EXISTS (SELECT 1 FROM [dbo].[Log] AS l WHERE l.[Guid] = f.[Guid]);
        -- Only rows now held in Log leave stage 2; a row whose sets are not imported yet waits for the next run.
        DELETE f FROM [{Stage2DatabaseName}].[dbo].[FlatLog] AS f INNER JOIN @moved AS m ON m.[Id] = f.[Id]
        WHERE EXISTS (SELECT 1 FROM [dbo].[Log] AS l WHERE l.[Guid] = f.[Guid]);
        COMMIT TRANSACTION;
    END TRY
    BEGIN CATCH
        IF @@TRANCOUNT > 0 ROLLBACK TRANSACTION;
        EXEC [dbo].[p_PrintError];
        THROW;
    END CATCH
END
GO
