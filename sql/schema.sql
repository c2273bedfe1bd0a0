-- Tables and the view that the DAOs of Back end use: the columns they name, and the defaults
-- their inserts rely on. T-SQL, batches split by GO lines.
CREATE TABLE [MConfig] (
    [GUID] uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [ConfigName] nvarchar(100),
    [ConfigValue] nvarchar(500),
    [CreateUser] nvarchar(50),
    [UpdateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate())
)
GO
CREATE TABLE [MManagementBody] (
    [GUID] uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [ManagementBodyName] nvarchar(100),
    [ManagementBodyNumber] nvarchar(50),
    [TargetManagementBodyGUID] uniqueidentifier,
    [ValidFlag] char(1) DEFAULT ('1'),
    [CreateUser] nvarchar(50),
    [UpdateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate())
)
GO
CREATE TABLE [MModule] (
    [GUID] uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [ModuleName] nvarchar(100),
    [ModuleNumber] nvarchar(50),
    [ModuleType] char(1),
    [ParentID] nvarchar(50),
    [SystemType] nvarchar(50),
    [CreateUser] nvarchar(50),
    [UpdateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate())
)
GO
CREATE TABLE [MOrganization] (
    [GUID] uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [OrganizationName] nvarchar(100),
    [OrganizationNumber] nvarchar(50),
    [ParentID] nvarchar(50),
    [IsWorkCenter] bit DEFAULT (0),
    [IsManagementBody] bit DEFAULT (0),
    [IsLand] bit DEFAULT (0),
    [ValidFlag] char(1) DEFAULT ('1'),
    [CreateUser] nvarchar(50),
    [UpdateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate())
)
GO
CREATE TABLE [MSoftWareUpdateConfig] (
    [GUID] uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [ProcessName] nvarchar(100),
    [SoftWareName] nvarchar(100),
    [VersionName] nvarchar(50),
    [UpdatePackage] nvarchar(500),
    [DefaultInstallPath] nvarchar(500),
    [EnableFlag] char(1),
    [CreateUser] nvarchar(50),
    [UpdateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate())
)
GO
CREATE TABLE [MUpdateManagement] (
    [GUID] uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [FacilityID] nvarchar(50),
    [ProcessName] nvarchar(100),
    [SoftWareName] nvarchar(100),
    [UpdatetVersion] nvarchar(50),
    [Memo] nvarchar(500),
    [CreateUser] nvarchar(50),
    [UpdateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate())
)
GO
CREATE TABLE [MUserGroup] (
    [GUID] uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [GroupFullName] nvarchar(100),
    [CreateUser] nvarchar(50),
    [UpdateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate())
)
GO
CREATE TABLE [MUserGroupDetail] (
    [GUID] uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [GroupID] uniqueidentifier,
    [UserName] nvarchar(50),
    [CreateUser] nvarchar(50)
)
GO
CREATE TABLE [MUserGroupRelateModule] (
    [GUID] uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [GroupID] uniqueidentifier,
    [ModuleID] nvarchar(50),
    [CreateUser] nvarchar(50)
)
GO
CREATE TABLE [MUserInfo] (
    [UserName] nvarchar(50) NOT NULL PRIMARY KEY,
    [UserFullName] nvarchar(100),
    [Password] nvarchar(100),
    [CardSNR] nvarchar(50),
    [UserType] nvarchar(10),
    [CreateUser] nvarchar(50),
    [UpdateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate())
)
GO
CREATE VIEW [MUserView] AS
SELECT [UserName], [UserFullName], [Password], [CardSNR], [UserType] FROM [MUserInfo]
GO
CREATE TABLE [MWorkArea] (
    [GUID] uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [WorkAreaName] nvarchar(100),
    [WorkAreaNumber] nvarchar(50),
    [ValidFlag] char(1) DEFAULT ('1'),
    [CreateUser] nvarchar(50),
    [UpdateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate())
)
GO
CREATE TABLE [MWorkCenter] (
    [GUID] uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [WorkCenterName] nvarchar(100),
    [WorkCenterNumber] nvarchar(50),
    [ValidFlag] char(1) DEFAULT ('1'),
    [CreateUser] nvarchar(50),
    [UpdateUser] nvarchar(50),
    [UpdateTime] datetime DEFAULT (getdate())
)
GO
CREATE TABLE [MDepartment] (
    [GUID] uniqueidentifier NOT NULL PRIMARY KEY,
    [DepartmentName] nvarchar(100),
    [DepartmentNumber] nvarchar(50),
    [ValidFlag] char(1)
)
GO
CREATE TABLE [MNodeRelate] (
    [NodeID] uniqueidentifier,
    [ParentNodeID] uniqueidentifier,
    [ValidFlag] char(1)
)
GO
CREATE TABLE [MProductionLine] (
    [GUID] uniqueidentifier NOT NULL PRIMARY KEY,
    [LineName] nvarchar(100),
    [LineNumber] nvarchar(50),
    [DepotID] uniqueidentifier,
    [ValidFlag] char(1)
)
GO
CREATE TABLE [MSequence] (
    [GUID] uniqueidentifier NOT NULL PRIMARY KEY,
    [SequenceName] nvarchar(100),
    [LineID] nvarchar(50),
    [ValidFlag] char(1)
)
GO
CREATE TABLE [DAsset] (
    [GUID] uniqueidentifier NOT NULL PRIMARY KEY,
    [AssetID] uniqueidentifier,
    [AssetBarcode] nvarchar(100),
    [AssetName] nvarchar(100),
    [ParentAssetID] uniqueidentifier,
    [OrganizeID] uniqueidentifier,
    [ProductLine] uniqueidentifier,
    [SeqID] uniqueidentifier,
    [ValidFlag] char(1)
)
GO
CREATE TABLE [DOrganizationProduct] (
    [OrgGUID] uniqueidentifier,
    [ProductID] nvarchar(50),
    [ValidFlag] char(1)
)
GO
CREATE TABLE [MProductBarcodeTemplate] (
    [ProductID] nvarchar(50),
    [ValidFlag] char(1)
)
GO
CREATE TABLE [tb_productInformation] (
    [allPartNum] nvarchar(50) NOT NULL PRIMARY KEY,
    [chnName] nvarchar(100)
)
GO
