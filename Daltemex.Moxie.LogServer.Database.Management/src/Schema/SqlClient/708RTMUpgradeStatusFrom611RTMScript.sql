-- Upgrades a 6.11 RTM status schema to 7.08 RTM.
-- Batches are separated by GO lines; the schema appliers split on them and run all batches in one transaction.

-- Removes at most 10000 archived rows older than @olderThanDays per call.
CREATE PROCEDURE [dbo].[p_Purge10000ContentLogStatusArchive]
    @olderThanDays INT
AS
BEGIN
    SET NOCOUNT ON;
    DELETE TOP(10000) FROM [dbo].[ContentLogStatusArchive] WHERE [ArchivedDateTimeUtc] < DATEADD(DAY, -@olderThanDays, GETUTCDATE());
END
GO
