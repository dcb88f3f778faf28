-- The site settings and their first values: mail off, no media folders chosen yet.
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('SmtpUseEmail', 'False')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('SmtpHost', '')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('SmtpPort', '25')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('SmtpFromEmail', '')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('SmtpFromName', 'QuickLink')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('SmtpUseCredentials', 'False')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('SmtpUserName', '')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('SmtpPassword', '')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('LibraryFolder', '')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('SyncFolder', '')
GO
