-- The built-in contributors group.
INSERT INTO [Groups] ([Name], [PermissionLevelId], [ReadOnly]) VALUES ('Contributors', 3, 1)
GO
