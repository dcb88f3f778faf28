-- Upgrades a 6.10 RTM log schema to 6.11 RTM.
-- Batches are separated by GO lines; the schema appliers split on them and run all batches in one transaction.

CREATE PROCEDURE [dbo].[p_ImportLogTypesFromStage2]
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO [dbo].[LogType] ([Name])
    SELECT DISTINCT f.[LogTypeName] FROM [{Stage2DatabaseName}].[dbo].[FlatLog] AS f
    WHERE NOT EXISTS (SELECT 1 FROM [dbo].[LogType] AS t WHERE t.[Name] = f.[LogTypeName]);
END
GO
CREATE PROCEDURE [dbo].[p_ImportSourcesFromStage2]
AS
BEGIN
    SET NOCOUNT ON;
    EXEC [dbo].[p_InsertSources];
END
GO
CREATE PROCEDURE [dbo].[p_ImportDynamicValuesFromStage2]
AS
BEGIN
    SET NOCOUNT ON;
    EXEC [dbo].[p_InsertDynamicValueSets];
END
GO
CREATE PROCEDURE [dbo].[p_ImportApplicationMetaDataFromStage2]
AS
BEGIN
    SET NOCOUNT ON;
    EXEC [dbo].[p_InsertApplicationMetaDataSets];
END
GO
CREATE PROCEDURE [dbo].[p_ImportItemMetaDataFromStage2]
AS
BEGIN
    SET NOCOUNT ON;
    EXEC [dbo].[p_InsertItemMetaDataSets];
END
GO
CREATE PROCEDURE [dbo].[p_MoveLogsFromStage2]
    @batchSize INT
AS
BEGIN
    SET NOCOUNT ON;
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
END
GO
DROP PROCEDURE [dbo].[p_MoveFromStage2]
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
        EXEC [dbo].[p_ImportLogTypesFromStage2];
        EXEC [dbo].[p_ImportSourcesFromStage2];
        EXEC [dbo].[p_ImportDynamicValuesFromStage2];
        EXEC [dbo].[p_ImportApplicationMetaDataFromStage2];
        EXEC [dbo].[p_ImportItemMetaDataFromStage2];
        EXEC [dbo].[p_MoveLogsFromStage2] @batchSize;
        COMMIT TRANSACTION;
    END TRY
    BEGIN CATCH
        IF @@TRANCOUNT > 0 ROLLBACK TRANSACTION;
        EXEC [dbo].[p_PrintError];
        THROW;
    END CATCH
END
GO
