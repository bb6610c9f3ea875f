-- ReportSuper: the tables, views and procedures that the reports read.
-- Plain SQL that both SQL Server and the stand-in in stubs/SqlServer accept. GO separates batches.

-- Printing (AppPrint)
CREATE TABLE Tb_Print (Id NVARCHAR(50) PRIMARY KEY, UserCode NVARCHAR(50), PrintText NVARCHAR(MAX))
GO
CREATE TABLE Tb_System_Report (RepID INT PRIMARY KEY, RepType NVARCHAR(50), RepName NVARCHAR(100), RepEtCell NVARCHAR(100),
    CommandData NVARCHAR(MAX), CellData NVARCHAR(MAX), ColData NVARCHAR(MAX), IsPublic INT)
GO
CREATE TABLE Tb_System_UseRep (UseRepID INT PRIMARY KEY, CommID INT, RepID INT, UseCommandData NVARCHAR(MAX),
    UseCellData NVARCHAR(MAX), UseColData NVARCHAR(MAX), IsDelete INT)
GO
CREATE VIEW View_System_UseRep AS
SELECT u.UseRepID, u.CommID, u.RepID, u.UseCommandData, u.UseCellData, u.UseColData, u.IsDelete,
    r.RepType, r.RepName, r.RepEtCell, r.CommandData, r.CellData, r.ColData
FROM Tb_System_UseRep u JOIN Tb_System_Report r ON r.RepID = u.RepID
GO

-- Organisation
CREATE TABLE Tb_HSPR_Community (CommID INT PRIMARY KEY, CommName NVARCHAR(100), CorpID INT)
GO
CREATE TABLE Tb_System_CorpRegion (RegionCode NVARCHAR(50) PRIMARY KEY, RegionName NVARCHAR(100))
GO

-- Workflow approval records (TWOAWorkFlow)
CREATE TABLE Tb_OAWorkFlow_WorkFlowNodeRecord (RecordId INT PRIMARY KEY, InstanceId INT, InstanceTypeCode NVARCHAR(20),
    NodeName NVARCHAR(100), RecordUserCode NVARCHAR(50), RecordUserName NVARCHAR(50), WorkDate DATETIME, RecordContent NVARCHAR(500))
GO

-- incident: Incident dispatch sheets (报事派工协调单) print through AppPrint
CREATE TABLE Tb_HSPR_IncidentType (TypeID BIGINT PRIMARY KEY, TypeName NVARCHAR(50), BigTypeName NVARCHAR(50))
GO
CREATE TABLE Tb_HSPR_IncidentRegional (RegionalID BIGINT PRIMARY KEY, RegionalName NVARCHAR(50), RegionalPlace NVARCHAR(100))
GO
CREATE TABLE Tb_HSPR_IncidentAccept (IncidentID BIGINT PRIMARY KEY, CommID INT, IncidentNum NVARCHAR(50), CoordinateNum NVARCHAR(50),
    DispType INT, IncidentSource NVARCHAR(50), IncidentPlace NVARCHAR(50), RegionalID BIGINT, TypeID BIGINT, CustName NVARCHAR(50),
    RoomSign NVARCHAR(50), RoomName NVARCHAR(50), StayTime DATETIME, IncidentMan NVARCHAR(50), Phone NVARCHAR(50), IncidentDate DATETIME,
    ReserveDate DATETIME, IncidentContent NVARCHAR(MAX), AdmiMan NVARCHAR(50), Duty NVARCHAR(50), DispMan NVARCHAR(50), DispDate DATETIME,
    DealMan NVARCHAR(50), DepName NVARCHAR(50), MainEndDate DATETIME, PrintTime DATETIME)
GO
CREATE VIEW View_HSPR_IncidentAccept_Filter AS
SELECT a.*, t.TypeName, t.BigTypeName, r.RegionalName, r.RegionalPlace
FROM Tb_HSPR_IncidentAccept a LEFT JOIN Tb_HSPR_IncidentType t ON t.TypeID = a.TypeID
    LEFT JOIN Tb_HSPR_IncidentRegional r ON r.RegionalID = a.RegionalID
GO
CREATE TABLE Tb_HSPR_IncidentCoordinate (CoordinateID BIGINT PRIMARY KEY, CommID INT, IncidentID BIGINT, CoordinateMan NVARCHAR(50),
    CoordinateDate DATETIME, CoordinateContent NVARCHAR(MAX), IsDelete INT)
GO
