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

-- matstat: Material statistics: in/out statistics by organisation, department and store
-- shared with issue 7: Tb_Club_Receipt / Tb_Club_ReceiptDetail (the lead merges the two definitions)
-- ReceiptType: 1 inbound, 2 outbound; StoreID is the warehouse (WareHouseID)
CREATE TABLE Tb_Club_Receipt (ReceiptID BIGINT PRIMARY KEY, ReceiptSign NVARCHAR(50), ReceiptDate DATETIME, CommID INT,
    StoreID INT, OrganCode NVARCHAR(50), DepCode NVARCHAR(50), ReceiptType INT, PurposeCode NVARCHAR(50), IsDelete INT)
GO
CREATE TABLE Tb_Club_ReceiptDetail (ReceiptDetailID BIGINT PRIMARY KEY, ReceiptID BIGINT, MerchCode NVARCHAR(50),
    MerchName NVARCHAR(100), MerchTypeCode NVARCHAR(50), MerchTypeName NVARCHAR(100), Quantity DECIMAL(18,2),
    UnitPrice DECIMAL(18,2), Amount DECIMAL(18,2))
GO
-- end of the shared block
CREATE TABLE Tb_System_Organ (OrganCode NVARCHAR(50) PRIMARY KEY, OrganName NVARCHAR(100))
GO
CREATE TABLE Tb_System_Depart (DepCode NVARCHAR(50) PRIMARY KEY, DepName NVARCHAR(100))
GO
CREATE TABLE Tb_Club_WareHouse (WareHouseID INT PRIMARY KEY, WareHouseName NVARCHAR(100))
GO
CREATE VIEW View_Club_ReceiptStat AS
SELECT r.ReceiptID, r.ReceiptDate, r.ReceiptType, r.CommID, c.CommName, r.OrganCode, o.OrganName, r.DepCode, p.DepName,
    r.StoreID AS WareHouseID, w.WareHouseName, r.PurposeCode, d.MerchCode, d.MerchName, d.MerchTypeCode, d.MerchTypeName,
    d.Quantity, d.Amount,
    CASE r.ReceiptType WHEN 1 THEN d.Quantity WHEN 2 THEN -d.Quantity ELSE 0 END AS SignQuantity,
    CASE r.ReceiptType WHEN 1 THEN d.Amount WHEN 2 THEN -d.Amount ELSE 0 END AS SignAmount
FROM Tb_Club_Receipt r JOIN Tb_Club_ReceiptDetail d ON d.ReceiptID = r.ReceiptID
    LEFT JOIN Tb_HSPR_Community c ON c.CommID = r.CommID LEFT JOIN Tb_System_Organ o ON o.OrganCode = r.OrganCode
    LEFT JOIN Tb_System_Depart p ON p.DepCode = r.DepCode LEFT JOIN Tb_Club_WareHouse w ON w.WareHouseID = r.StoreID
WHERE ISNULL(r.IsDelete, 0) = 0
GO
CREATE VIEW View_Club_StoreOrgan AS
SELECT OrganCode, OrganName, WareHouseID, WareHouseName, MerchCode, MerchName, MerchTypeCode, MerchTypeName,
    SUM(SignQuantity) AS StoreQuantity, SUM(SignAmount) AS StoreAmount
FROM View_Club_ReceiptStat
GROUP BY OrganCode, OrganName, WareHouseID, WareHouseName, MerchCode, MerchName, MerchTypeCode, MerchTypeName
GO
