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

-- web start: 暂收费用收退汇总(RefundReport)
CREATE TABLE Tb_HSPR_TempFeesDetail (DetailID BIGINT PRIMARY KEY, CommID INT, CostName NVARCHAR(50), BillsDate DATETIME,
    ChargeAmount DECIMAL(18,2), RefundAmount DECIMAL(18,2), IsDelete INT)
GO
