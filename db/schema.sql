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

-- asset: asset requisition and equipment QR code sheets
CREATE TABLE Tb_Asset_Receipt (ReceiptID NVARCHAR(50) PRIMARY KEY, ReceiptSign NVARCHAR(50), ReceiptDate DATETIME,
    DepName NVARCHAR(100), UserName NVARCHAR(50), Memo NVARCHAR(500))
GO
CREATE TABLE Tb_Asset_ReceiptDetail (ReceiptDetailID INT PRIMARY KEY, ReceiptID NVARCHAR(50), AssetName NVARCHAR(100),
    Spec NVARCHAR(100), Quantity DECIMAL(18,2), Price DECIMAL(18,2), Amount DECIMAL(18,2))
GO
CREATE TABLE Tb_Eq_Equipment (EquipmentId BIGINT PRIMARY KEY, EquipmentCode NVARCHAR(50), EquipmentName NVARCHAR(100),
    Sort INT, IsDelete INT)
GO
CREATE VIEW View_Tb_Eq_EquipmentFilter AS SELECT * FROM Tb_Eq_Equipment
GO
CREATE TABLE Tb_Eq_Space (SpaceId NVARCHAR(50) PRIMARY KEY, SpaceName NVARCHAR(100), SpaceAddress NVARCHAR(200), Sort INT, IsDelete INT)
GO
CREATE VIEW VIEW_Tb_EQ_Space_Filter AS SELECT * FROM Tb_Eq_Space
GO
CREATE TABLE Tb_Cp_Point (PointId NVARCHAR(50) PRIMARY KEY, PointName NVARCHAR(100), Sort INT, IsDelete INT)
GO
CREATE VIEW View_Tb_Cp_PointList AS SELECT * FROM Tb_Cp_Point
GO

-- purchase: Purchase reports: purchase sheets, purchase plans, purchase orders
CREATE TABLE Tb_Mt_Purchase (Id NVARCHAR(50) PRIMARY KEY, PurchaseNum NVARCHAR(50), PurchaseDate DATETIME,
    PurchaseWareHouseName NVARCHAR(100), DepName NVARCHAR(100), UserName NVARCHAR(50), InstanceId INT, Memo NVARCHAR(500))
GO
CREATE TABLE Tb_Mt_PurchaseDetail (Id NVARCHAR(50) PRIMARY KEY, PurchaseId NVARCHAR(50), MaterialName NVARCHAR(100),
    Spec NVARCHAR(100), Unit NVARCHAR(20), Quantity DECIMAL(18,2), Price DECIMAL(18,2), Memo NVARCHAR(500))
GO
CREATE VIEW View_Tb_Mt_PurchaseDetail_Filter AS
SELECT Id, PurchaseId, MaterialName, Spec, Unit, Quantity, Price, Quantity * Price AS Amount, Memo FROM Tb_Mt_PurchaseDetail
GO
CREATE TABLE Tb_Mt_PurchasePlan (Id NVARCHAR(50) PRIMARY KEY, PlanNum NVARCHAR(50), PlanName NVARCHAR(100), PlanDate DATETIME,
    DepName NVARCHAR(100), UserName NVARCHAR(50), InstanceId INT, Memo NVARCHAR(500))
GO
CREATE TABLE Tb_Mt_PurchasePlanDetail (Id NVARCHAR(50) PRIMARY KEY, PlanId NVARCHAR(50), DepName NVARCHAR(100),
    MaterialName NVARCHAR(100), Spec NVARCHAR(100), Unit NVARCHAR(20), Quantity DECIMAL(18,2), Price DECIMAL(18,2), Memo NVARCHAR(500))
GO
CREATE VIEW View_Tb_Mt_PurchasePlanDetail_Filter AS
SELECT Id, PlanId, DepName, MaterialName, Spec, Unit, Quantity, Price, Quantity * Price AS Amount, Memo FROM Tb_Mt_PurchasePlanDetail
GO
CREATE VIEW View_Tb_Mt_PurchasePlan_Filter AS
SELECT p.Id, p.PlanNum, p.PlanName, p.PlanDate, p.DepName, p.UserName, p.InstanceId, p.Memo,
    COALESCE(s.LineCount, 0) AS LineCount, COALESCE(s.Amount, 0) AS TotalAmount
FROM Tb_Mt_PurchasePlan p
LEFT JOIN (SELECT PlanId, COUNT(*) AS LineCount, SUM(Quantity * Price) AS Amount FROM Tb_Mt_PurchasePlanDetail GROUP BY PlanId) s
    ON s.PlanId = p.Id
GO
CREATE PROCEDURE Proc_Mt_GetPurchasePlanDetailList_Stat @PlanId NVARCHAR(50) AS
SELECT MaterialName, Spec, Unit, Price, SUM(Quantity) AS Quantity, SUM(Quantity * Price) AS Amount, COUNT(*) AS LineCount
FROM Tb_Mt_PurchasePlanDetail WHERE PlanId = @PlanId
GROUP BY MaterialName, Spec, Unit, Price ORDER BY MaterialName, Price
GO
CREATE TABLE Tb_Mt_PurchaseOrder (Id NVARCHAR(50) PRIMARY KEY, PurchaseNum NVARCHAR(50), PurchaseDate DATETIME,
    WareHouseName NVARCHAR(100), SupplierName NVARCHAR(100), PurchaseType NVARCHAR(50), BuyMethod NVARCHAR(50))
GO
CREATE TABLE Tb_Mt_PurchaseOrderDetail (Id NVARCHAR(50) PRIMARY KEY, OrderId NVARCHAR(50), MaterialName NVARCHAR(100),
    Spec NVARCHAR(100), Unit NVARCHAR(20), Quantity DECIMAL(18,2), Price DECIMAL(18,2))
GO
CREATE VIEW View_Tb_Mt_PurchaseOrderDetail_Filter AS
SELECT d.Id, d.OrderId, o.PurchaseNum, o.PurchaseDate, o.WareHouseName, o.SupplierName, o.PurchaseType, o.BuyMethod,
    d.MaterialName, d.Spec, d.Unit, d.Quantity, d.Price, d.Quantity * d.Price AS Amount
FROM Tb_Mt_PurchaseOrderDetail d JOIN Tb_Mt_PurchaseOrder o ON o.Id = d.OrderId
GO
CREATE TABLE Tb_Club_AskForReceipt (AskForReceiptID INT PRIMARY KEY, ReceiptSign NVARCHAR(50))
GO
CREATE TABLE Tb_Club_AskForReceiptDetail (AskForDetailID INT PRIMARY KEY, AskForReceiptID INT, MerchName NVARCHAR(100),
    Standard NVARCHAR(100), MerchUnitName NVARCHAR(20), Price DECIMAL(18,2), Quantity DECIMAL(18,2))
GO
