-- The site settings and their first values: mail off, no media folders chosen yet, the data pipe on this
-- machine's data-pipe server (port 9091), the site's own news feed, no logo.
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
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('DataPipeUse', 'True')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('DataPipeClientIdentifier', 'QuickLink')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('DataPipeApplicationName', 'QuickLink')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('DataPipeHost', '127.0.0.1')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('DataPipePort', '9091')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('DataPipeUseSecondary', 'False')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('DataPipeSecondaryHost', '')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('DataPipeSecondaryPort', '')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('DataPipeStayConnected', 'False')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('RssFeedTitle', 'QuickLink news')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('RssFeedLink', 'http://127.0.0.1:8080/Content/news.rss')
GO
INSERT INTO [ApplicationSettings] ([Name], [Value]) VALUES ('BrandingLogoFileName', '')
GO
