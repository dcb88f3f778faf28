-- The built-in editors group.
INSERT INTO [Groups] ([Name], [PermissionLevelId], [ReadOnly]) VALUES ('Editors', 2, 1)
GO
