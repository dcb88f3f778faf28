-- The built-in administrators group.
INSERT INTO [Groups] ([Name], [PermissionLevelId], [ReadOnly]) VALUES ('Administrators', 1, 1)
GO
