-- Creates the stage 2 to log job (6.10 RTM).
-- Batches are separated by GO lines; the schema appliers split on them and run all batches in one transaction.

-- SQL Server Agent job that runs the move procedure every minute.
DECLARE @jobId BINARY(16);
DECLARE @databaseName SYSNAME = DB_NAME();
IF EXISTS (SELECT 1 FROM [msdb].[dbo].[sysjobs] WHERE [name] = N'{DaltemexStage2ToLogJobName}')
    EXEC [msdb].[dbo].[sp_delete_job] @job_name = N'{DaltemexStage2ToLogJobName}';
EXEC [msdb].[dbo].[sp_add_job] @job_name = N'{DaltemexStage2ToLogJobName}', @enabled = 1,
    @description = N'{DaltemexJobDescription}', @job_id = @jobId OUTPUT;
EXEC [msdb].[dbo].[sp_add_jobstep] @job_id = @jobId, @step_name = N'Move records', @subsystem = N'TSQL',
    @database_name = @databaseName, @command = N'{DaltemexMoveRecordsCommand}', @on_success_action = 1, @on_fail_action = 2;
EXEC [msdb].[dbo].[sp_add_jobschedule] @job_id = @jobId, @name = N'Every minute', @enabled = 1,
    @freq_type = 4, @freq_interval = 1, @freq_subday_type = 4, @freq_subday_interval = 1;
EXEC [msdb].[dbo].[sp_add_jobserver] @job_id = @jobId, @server_name = N'(local)';
GO
