-- The main QuickLink database (QuickLink.sdf): accounts, groups, layouts, zones and their cells, permissions, content,
-- approvals, page visits, media folders, settings.
CREATE TABLE [PermissionLevels] (
    [Id] INT NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(50) NOT NULL)
GO
CREATE TABLE [Groups] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(256) NOT NULL,
    [PermissionLevelId] INT NOT NULL,
    [ReadOnly] BIT NOT NULL DEFAULT 0)
GO
CREATE TABLE [Users] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DisplayName] NVARCHAR(256) NULL,
    [EmailAddress] NVARCHAR(256) NULL,
    [UniqueIdentifier] NVARCHAR(256) NOT NULL,
    [IsGroup] BIT NOT NULL DEFAULT 0,
    [Provider] NVARCHAR(100) NULL)
GO
CREATE TABLE [UserGroups] (
    [UserId] INT NOT NULL,
    [GroupId] INT NOT NULL,
    CONSTRAINT [PK_UserGroups] PRIMARY KEY ([UserId], [GroupId]))
GO
CREATE TABLE [GroupUsersCache] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserId] INT NOT NULL,
    [Name] NVARCHAR(256) NULL,
    [EmailAddress] NVARCHAR(256) NULL,
    [UniqueIdentifier] NVARCHAR(256) NOT NULL)
GO
CREATE TABLE [UserPreferences] (
    [UniqueIdentifier] NVARCHAR(256) NOT NULL PRIMARY KEY,
    [SendEmails] BIT NOT NULL,
    [SendZoneChanges] BIT NOT NULL,
    [SendLayoutChanges] BIT NOT NULL,
    [SendPermissionChanges] BIT NOT NULL,
    [SendOptionsChanges] BIT NOT NULL,
    [SendPurgeAuditLog] BIT NOT NULL,
    [SendPendingApproval] BIT NOT NULL,
    [SendApprovalRejections] BIT NOT NULL)
GO
CREATE TABLE [Layouts] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(256) NOT NULL,
    [Description] NVARCHAR(1000) NULL,
    [ImageName] NVARCHAR(256) NULL)
GO
CREATE TABLE [Zones] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [LayoutId] INT NOT NULL,
    [Name] NVARCHAR(256) NOT NULL,
    [Description] NVARCHAR(1000) NULL,
    [ImageName] NVARCHAR(256) NULL,
    [ZoneType] INT NOT NULL,
    [RequiresApproval] BIT NOT NULL DEFAULT 0,
    [AllEditorsApprove] BIT NOT NULL DEFAULT 0)
GO
CREATE TABLE [ZoneTypeDetails] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ZoneId] INT NOT NULL,
    [DestinationFolder] NVARCHAR(1000) NULL,
    [LibraryFolder] NVARCHAR(1000) NULL,
    [Metadata] NTEXT NULL,
    [Sheet] INT NULL,
    [StartingColumn] INT NULL,
    [StartingRow] INT NULL,
    [EndingColumn] INT NULL,
    [EndingRow] INT NULL)
GO
CREATE TABLE [GroupPermissions] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserGroupId] INT NOT NULL,
    [PermissionedAsset] INT NOT NULL,
    [PermissionedAssetId] INT NOT NULL,
    [GroupPermissionType] INT NOT NULL)
GO
CREATE TABLE [ZonePermissions] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ZoneId] INT NOT NULL,
    [UserGroupId] INT NOT NULL,
    [ZonePermissionedType] INT NOT NULL)
GO
CREATE TABLE [ContentItems] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ZoneId] INT NOT NULL,
    [FileName] NVARCHAR(256) NOT NULL,
    [Description] NVARCHAR(1000) NULL,
    [MetadataXml] NTEXT NULL,
    [MimeType] NVARCHAR(100) NULL,
    [CreatedBy] NVARCHAR(256) NULL,
    [Created] DATETIME NOT NULL)
GO
CREATE TABLE [PendingApprovalNotifications] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ZoneId] INT NOT NULL,
    [AssetName] NVARCHAR(256) NULL,
    [ActionPerformed] INT NOT NULL,
    [EditorActionPerformed] INT NOT NULL,
    [PendingApprovalCreatedBy] NVARCHAR(256) NULL,
    [CreatedByUniqueIdentifier] NVARCHAR(256) NULL,
    [ApprovedBy] NVARCHAR(256) NULL,
    [Comment] NVARCHAR(1000) NULL,
    [Created] DATETIME NOT NULL,
    [EmailSent] BIT NOT NULL DEFAULT 0,
    [UserNotificationDismissed] BIT NOT NULL DEFAULT 0)
GO
CREATE TABLE [ZoneDataPipeMappings] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ZoneId] INT NOT NULL,
    [Name] NVARCHAR(256) NOT NULL,
    [CellDataType] INT NOT NULL,
    [CellLocation] NVARCHAR(50) NOT NULL)
GO
CREATE TABLE [PendingApprovals] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ZoneId] INT NOT NULL,
    [ContentItemId] INT NULL,
    [ActionPerformed] INT NOT NULL,
    [CreatedBy] NVARCHAR(256) NULL,
    [CreatedByUniqueIdentifier] NVARCHAR(256) NULL,
    [Created] DATETIME NOT NULL)
GO
CREATE TABLE [ContentDataPipes] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ZoneId] INT NOT NULL,
    [ZoneDataPipeMappingId] INT NOT NULL,
    [PendingValue] NTEXT NULL,
    [PendingApprovalId] INT NOT NULL)
GO
CREATE TABLE [PageVisits] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserId] INT NOT NULL,
    [PageTitle] NVARCHAR(256) NULL,
    [Url] NVARCHAR(1000) NOT NULL,
    [Visited] DATETIME NOT NULL)
GO
CREATE TABLE [MediaFolders] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FolderLocation] NVARCHAR(1000) NOT NULL,
    [FolderType] INT NOT NULL)
GO
CREATE TABLE [ApplicationSettings] (
    [Name] NVARCHAR(100) NOT NULL PRIMARY KEY,
    [Value] NVARCHAR(4000) NULL)
GO
CREATE TABLE [SystemIconSignatures] (
    [Extension] NVARCHAR(20) NOT NULL,
    [ByteLength] INT NOT NULL,
    [CRC] NVARCHAR(50) NOT NULL)
GO
