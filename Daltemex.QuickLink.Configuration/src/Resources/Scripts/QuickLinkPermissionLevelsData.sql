-- The permission levels; their ids are the values of PermissionLevel.
INSERT INTO [PermissionLevels] ([Id], [Name]) VALUES (1, 'Administrator')
GO
INSERT INTO [PermissionLevels] ([Id], [Name]) VALUES (2, 'Editor')
GO
INSERT INTO [PermissionLevels] ([Id], [Name]) VALUES (3, 'Contributor')
GO
