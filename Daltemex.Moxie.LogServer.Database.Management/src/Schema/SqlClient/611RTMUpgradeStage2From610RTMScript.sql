-- Upgrades a 6.10 RTM stage 2 schema to 6.11 RTM.
-- Batches are separated by GO lines; the schema appliers split on them and run all batches in one transaction.

CREATE NONCLUSTERED INDEX [IX_Stage2FlatLog_SourceHash] ON [dbo].[FlatLog] ([SourceHash])
GO
