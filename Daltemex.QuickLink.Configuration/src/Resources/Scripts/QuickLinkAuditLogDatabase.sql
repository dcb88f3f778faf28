-- The audit log database (QuickLinkAuditLog.sdf).
CREATE TABLE [AuditLog] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Created] DATETIME NOT NULL,
    [UserName] NVARCHAR(256) NULL,
    [ActionPerformed] INT NOT NULL,
    [Section] INT NOT NULL,
    [ObjectName] NVARCHAR(256) NULL,
    [PropertyName] NVARCHAR(256) NULL,
    [OldValue] NTEXT NULL,
    [NewValue] NTEXT NULL,
    [Comment] NTEXT NULL)
GO
