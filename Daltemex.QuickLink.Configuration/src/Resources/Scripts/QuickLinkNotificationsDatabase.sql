-- The notifications database (QuickLinkNotification.sdf): e-mails waiting to be sent.
CREATE TABLE [Emails] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Created] DATETIME NOT NULL,
    [EmailReplyTo] NVARCHAR(256) NULL,
    [EmailTo] NVARCHAR(256) NOT NULL,
    [EmailSubject] NVARCHAR(500) NULL,
    [EmailBody] NTEXT NULL)
GO
