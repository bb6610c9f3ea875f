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
    NodeName NVARCHAR(100), UserCode NVARCHAR(50), RecordUserName NVARCHAR(50), WorkDate DATETIME, RecordContent NVARCHAR(500))
GO

-- Material sheets: inbound, outbound, checkout, allocation, inventory, storage
-- ReceiptType: 1 入库, 2 出库
CREATE TABLE Tb_Club_Receipt (ReceiptID BIGINT PRIMARY KEY, ReceiptSign NVARCHAR(50), ReceiptDate DATETIME, CommID INT, StoreID BIGINT,
    OrganCode NVARCHAR(50), DepCode NVARCHAR(50), ReceiptType INT, SupplierName NVARCHAR(100), IsDelete INT)
GO
CREATE TABLE Tb_Club_ReceiptDetail (ReceiptDetailID BIGINT PRIMARY KEY, ReceiptID BIGINT, MerchCode NVARCHAR(50), MerchName NVARCHAR(100),
    MerchTypeName NVARCHAR(100), Quantity DECIMAL(18,2), Price DECIMAL(18,2), Amount DECIMAL(18,2))
GO
CREATE TABLE Tb_Mt_Storage (Id NVARCHAR(50) PRIMARY KEY, Code NVARCHAR(50), InstanceId INT, WareHouseName NVARCHAR(100),
    SupplierName NVARCHAR(100), StorageDate DATETIME)
GO
CREATE TABLE Tb_Mt_StorageDetail (Id NVARCHAR(50) PRIMARY KEY, StorageId NVARCHAR(50), MaterialId NVARCHAR(50), MaterialName NVARCHAR(100),
    MaterialTypeName NVARCHAR(100), Quantity DECIMAL(18,2), Price DECIMAL(18,2), Amount DECIMAL(18,2))
GO
CREATE TABLE Tb_Mt_CheckOut (Id NVARCHAR(50) PRIMARY KEY, Code NVARCHAR(50), InstanceId INT, WareHouseName NVARCHAR(100),
    DepName NVARCHAR(100), CheckOutDate DATETIME)
GO
CREATE TABLE Tb_Mt_CheckOutDetail (Id NVARCHAR(50) PRIMARY KEY, CheckOutId NVARCHAR(50), MaterialId NVARCHAR(50), MaterialName NVARCHAR(100),
    MaterialTypeName NVARCHAR(100), Quantity DECIMAL(18,2), Price DECIMAL(18,2), Amount DECIMAL(18,2))
GO
-- 领料成本结算：同一物资合为一行
CREATE VIEW View_Tb_Mt_CheckOutDetail_Account AS
SELECT CheckOutId, MaterialId, MaterialName, MaterialTypeName, SUM(Quantity) AS Quantity, SUM(Amount) AS Amount
FROM Tb_Mt_CheckOutDetail GROUP BY CheckOutId, MaterialId, MaterialName, MaterialTypeName
GO
-- 1329 的领料单明细带领用部门
CREATE VIEW View_Tb_Mt_CheckOutDetail_Filter_1329 AS
SELECT d.*, c.DepName FROM Tb_Mt_CheckOutDetail d JOIN Tb_Mt_CheckOut c ON c.Id = d.CheckOutId
GO
CREATE TABLE Tb_Mt_Allocation (Id NVARCHAR(50) PRIMARY KEY, Code NVARCHAR(50), InstanceId INT, OutWareHouseName NVARCHAR(100),
    InWareHouseName NVARCHAR(100), AllocationDate DATETIME)
GO
CREATE TABLE Tb_Mt_AllocationDetail (Id NVARCHAR(50) PRIMARY KEY, AllocationId NVARCHAR(50), MaterialId NVARCHAR(50), MaterialName NVARCHAR(100),
    MaterialTypeName NVARCHAR(100), Quantity DECIMAL(18,2), Price DECIMAL(18,2), Amount DECIMAL(18,2))
GO
CREATE VIEW View_Material_AllocationDetail_Sel_File AS
SELECT d.*, a.OutWareHouseName, a.InWareHouseName FROM Tb_Mt_AllocationDetail d JOIN Tb_Mt_Allocation a ON a.Id = d.AllocationId
GO
-- 调拨单抬头带数量、金额合计
CREATE VIEW View_Mt_Sel_Allocation_File AS
SELECT a.Id, a.Code, a.InstanceId, a.OutWareHouseName, a.InWareHouseName, a.AllocationDate,
    SUM(d.Quantity) AS TotalQuantity, SUM(d.Amount) AS TotalAmount
FROM Tb_Mt_Allocation a LEFT JOIN Tb_Mt_AllocationDetail d ON d.AllocationId = a.Id
GROUP BY a.Id, a.Code, a.InstanceId, a.OutWareHouseName, a.InWareHouseName, a.AllocationDate
GO
CREATE TABLE Tb_Mt_Inventory (Id NVARCHAR(50) PRIMARY KEY, Code NVARCHAR(50), InstanceId INT, WareHouseName NVARCHAR(100), InventoryDate DATETIME)
GO
CREATE TABLE Tb_Mt_InventoryDetail (Id NVARCHAR(50) PRIMARY KEY, InventoryId NVARCHAR(50), MaterialId NVARCHAR(50), MaterialName NVARCHAR(100),
    MaterialTypeName NVARCHAR(100), BookQuantity DECIMAL(18,2), Quantity DECIMAL(18,2), Price DECIMAL(18,2), Amount DECIMAL(18,2))
GO
-- 1862 的盘点明细带盘盈、盘亏数量
CREATE VIEW View_Tb_Mt_InventoryDetailList_1862 AS
SELECT d.*, CASE WHEN d.Quantity > d.BookQuantity THEN d.Quantity - d.BookQuantity ELSE 0 END AS ProfitQuantity,
    CASE WHEN d.Quantity < d.BookQuantity THEN d.BookQuantity - d.Quantity ELSE 0 END AS LossQuantity
FROM Tb_Mt_InventoryDetail d
GO

-- Asset requisition and equipment QR code sheets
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

-- Finance management, fee refunds, cost statistics, payment plans, contract charges, offsets
CREATE TABLE Tb_HSPR_Fees (FeesID BIGINT PRIMARY KEY, CommID INT, CustID BIGINT, RoomID BIGINT, CostName NVARCHAR(50),
    FeesDueDate DATETIME, DueAmount DECIMAL(18,2), PaidAmount DECIMAL(18,2), WaivAmount DECIMAL(18,2), IsDelete INT)
GO
CREATE TABLE Tb_HSPR_TempFeesDetail (DetailID BIGINT PRIMARY KEY, CommID INT, CostName NVARCHAR(50), BillsDate DATETIME,
    Direction INT, Amount DECIMAL(18,2), IsDelete INT)
GO
CREATE TABLE Tb_CM_CostExpense (ExpenseID BIGINT PRIMARY KEY, CommId INT, CommName NVARCHAR(100), CostType NVARCHAR(50),
    ExpenseDate DATETIME, Amount DECIMAL(18,2), IsDelete INT)
GO
CREATE TABLE Tb_CM_PlanCharge (PlanID BIGINT PRIMARY KEY, CommId INT, SortDepCode NVARCHAR(50), ContractNo NVARCHAR(50),
    ContractName NVARCHAR(100), PlanMonth NVARCHAR(7), PayMonth NVARCHAR(7), ContractMoney DECIMAL(18,2),
    ContractPayedMoney DECIMAL(18,2), PayMoney DECIMAL(18,2), PayedMoney DECIMAL(18,2), DeclareMoney DECIMAL(18,2),
    AgreeMoney DECIMAL(18,2), PlanIs INT, IsDelete INT)
GO
CREATE VIEW View_Tb_CM_PlanCharge_Statistics_Filter AS
SELECT p.*, c.CommName FROM Tb_CM_PlanCharge p LEFT JOIN Tb_HSPR_Community c ON c.CommID = p.CommId
GO
CREATE TABLE Tb_CS_ContractCharge (ChargeID BIGINT PRIMARY KEY, ContractNo NVARCHAR(50), ContractName NVARCHAR(100),
    CompanyName NVARCHAR(100), CompanyType INT, CastName NVARCHAR(50), SubjectName NVARCHAR(50), ContractBeginDate DATETIME,
    ContractEndDate DATETIME, ChargeAmount DECIMAL(18,2), PaidAmount DECIMAL(18,2), IsDelete INT)
GO
CREATE TABLE Tb_HSPR_OffsetWaivDetail (OffsetID BIGINT PRIMARY KEY, CommID INT, CustID BIGINT, CustName NVARCHAR(100),
    RoomSign NVARCHAR(50), CostName NVARCHAR(50), OffsetDate DATETIME, OffsetAmount DECIMAL(18,2), WaivAmount DECIMAL(18,2), IsDelete INT)

-- Receipts and refund vouchers (收款收据, 预交收款收据, 退款凭据, 预交退款凭据) batch print
CREATE TABLE Tb_HSPR_FeesReceipts (ReceID BIGINT PRIMARY KEY, CommID INT, CustID BIGINT, RoomID BIGINT, CustName NVARCHAR(100),
    RenderCustName NVARCHAR(100), RoomSign NVARCHAR(50), BillsSign NVARCHAR(50), BillsDate DATETIME, ChargeMode NVARCHAR(50),
    UserCode NVARCHAR(50), UserName NVARCHAR(50), AuditUserName NVARCHAR(50), PrintTimes INT, PerSurplus DECIMAL(18,2),
    SurplusAmount DECIMAL(18,2), PrecAmount DECIMAL(18,2), UseRepID BIGINT, IsDelete INT, ReferReason NVARCHAR(200),
    BillBankName NVARCHAR(100), BankAccount NVARCHAR(50), ReceMemo NVARCHAR(500))
GO
CREATE TABLE Tb_HSPR_AdvanceFeesReceipts (ReceID BIGINT PRIMARY KEY, CommID INT, CustID BIGINT, RoomID BIGINT, CustName NVARCHAR(100),
    RenderCustName NVARCHAR(100), RoomSign NVARCHAR(50), BillsSign NVARCHAR(50), BillsDate DATETIME, ChargeMode NVARCHAR(50),
    UserCode NVARCHAR(50), UserName NVARCHAR(50), AuditUserName NVARCHAR(50), PrintTimes INT, PerSurplus DECIMAL(18,2),
    SurplusAmount DECIMAL(18,2), PrecAmount DECIMAL(18,2), UseRepID BIGINT, IsDelete INT, ReferReason NVARCHAR(200),
    BillBankName NVARCHAR(100), BankAccount NVARCHAR(50), ReceMemo NVARCHAR(500))
GO
CREATE TABLE Tb_HSPR_FeesReceiptsDetail (CommID INT, ReceID BIGINT, ReceiptType INT, CostID BIGINT, CostName NVARCHAR(100),
    CustID BIGINT, RoomID BIGINT, RoomSign NVARCHAR(50), HandID BIGINT, IncidentID BIGINT, LeaseContID BIGINT, ContID BIGINT,
    PerStanAmount DECIMAL(18,2), MeterSign NVARCHAR(50), StanMemo NVARCHAR(500), FeesMemo NVARCHAR(500), FeesDueDate DATETIME,
    FeesStateDate DATETIME, FeesEndDate DATETIME, DueAmount DECIMAL(18,2), ChargeAmount DECIMAL(18,2),
    LateFeeAmount DECIMAL(18,2), WaivAmount DECIMAL(18,2))
GO
CREATE TABLE Tb_HSPR_FeesReceiptsMode (ReceID BIGINT, ChargeMode NVARCHAR(50), ChargeAmount DECIMAL(18,2))
GO
CREATE VIEW View_HSPR_FeesReceiptsMode_Filter AS
SELECT ReceID, ChargeMode, SUM(ChargeAmount) AS ChargeAmount FROM Tb_HSPR_FeesReceiptsMode GROUP BY ReceID, ChargeMode
GO
CREATE TABLE Tb_HSPR_PreCostsReceiptsMode (ReceID BIGINT, ChargeMode NVARCHAR(50), ChargeAmount DECIMAL(18,2))
GO
CREATE VIEW View_HSPR_PreCostsReceiptsMode_Filter AS
SELECT ReceID, ChargeMode, SUM(ChargeAmount) AS ChargeAmount FROM Tb_HSPR_PreCostsReceiptsMode GROUP BY ReceID, ChargeMode
GO
CREATE TABLE Tb_HSPR_OffsetPreDetail (ReceID BIGINT, OffsetAmount DECIMAL(18,2), OldPrecAmount DECIMAL(18,2))
GO
CREATE TABLE Tb_HSPR_PreCostsDetail (PrecID BIGINT PRIMARY KEY, CommID INT, ReceID BIGINT, CustName NVARCHAR(100),
    RoomSign NVARCHAR(50), BillsSign NVARCHAR(50), PrecDate DATETIME, AccountWay INT, SourceType INT, IsDelete INT,
    PrecAmount DECIMAL(18,2), RefundPrecAmount DECIMAL(18,2), RepCostNames NVARCHAR(200), PrecMemo NVARCHAR(500),
    FeesStateDate DATETIME, FeesEndDate DATETIME, ChargeMode NVARCHAR(50), BankName NVARCHAR(100), BankAccount NVARCHAR(50),
    ReceMemo NVARCHAR(500), UserName NVARCHAR(50), PrintTimes INT, DrawIdentityCard NVARCHAR(50))
GO
CREATE TABLE Tb_HSPR_PrecRefundAudit (PrecID BIGINT, IsAudit INT, IsDelete INT, SubAmount DECIMAL(18,2), SubMemo NVARCHAR(500),
    AuditUserName NVARCHAR(50))
GO
CREATE TABLE Tb_HSPR_PrintReceiptsHis (ReceID BIGINT, CommID INT, BillsSign NVARCHAR(50), PrintTimes INT, BillType INT,
    UserName NVARCHAR(50), PrintDate DATETIME)
GO
CREATE TABLE Tb_HSPR_ParkingHand (HandID BIGINT PRIMARY KEY, CommID INT, RoomSign NVARCHAR(50), ParkName NVARCHAR(100))
GO
CREATE TABLE Tb_HSPR_RefundFeesAuditing (RefundID BIGINT, AuditUserName NVARCHAR(50))
GO
CREATE TABLE Tb_HSPR_RefundFeesReceipts (ReceID BIGINT PRIMARY KEY, CommID INT, CustID BIGINT, RoomID BIGINT, CustName NVARCHAR(100),
    RefundBillSnum NVARCHAR(50), RefundDate DATETIME, RefundAmount DECIMAL(18,2), ReFundMode NVARCHAR(50), PaperCode NVARCHAR(50),
    Memo NVARCHAR(500), AuditUserName NVARCHAR(50), UserName NVARCHAR(50), PrintTime INT)
GO
CREATE TABLE Tb_HSPR_RefundFeesDetail (RefundID BIGINT PRIMARY KEY, ReceID BIGINT, RoomSign NVARCHAR(50), CostName NVARCHAR(100),
    FeesStateDate DATETIME, FeesEndDate DATETIME, ChargeDate DATETIME, ChargeAllAmount DECIMAL(18,2), BillsSign NVARCHAR(50),
    RefundAllAmount DECIMAL(18,2), RefundMemo NVARCHAR(500))
GO
CREATE VIEW View_HSPR_RefundFeesReceipts_Filter AS
SELECT r.*, d.RefundID, d.RoomSign, d.CostName, d.FeesStateDate, d.FeesEndDate, d.ChargeDate, d.ChargeAllAmount, d.BillsSign,
    d.RefundAllAmount, d.RefundMemo
FROM Tb_HSPR_RefundFeesReceipts r JOIN Tb_HSPR_RefundFeesDetail d ON d.ReceID = r.ReceID
GO
CREATE TABLE Tb_Report_Receipt (CommID INT, RepID BIGINT, PrintDate DATETIME, CustID BIGINT, RoomID BIGINT, PrintTimes INT,
    UserCode NVARCHAR(50), BillsSign NVARCHAR(50), Rowdata NVARCHAR(MAX), CommandData NVARCHAR(MAX))
GO
CREATE TABLE Tb_Report_PreReceipt (CommID INT, PrintDate DATETIME, UserCode NVARCHAR(50), IsEmpty INT, BillsSign NVARCHAR(50),
    Rowdata NVARCHAR(MAX), CommandData NVARCHAR(MAX))
GO
CREATE TABLE Tb_Report_Payment (CommID INT, PrintDate DATETIME, FeesStateDate DATETIME, FeesEndDate DATETIME,
    UserCode NVARCHAR(50), CustID BIGINT, RoomID BIGINT, Rowdata NVARCHAR(MAX), CommandData NVARCHAR(MAX), IsEmpty INT,
    CreateMode INT, UseRepID BIGINT)
GO

-- Incident dispatch sheets (报事派工协调单) print through AppPrint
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
SELECT a.*, t.TypeName, t.BigTypeName, r.RegionalName, r.RegionalPlace, '' AS Rowdata, '' AS CommandData
FROM Tb_HSPR_IncidentAccept a LEFT JOIN Tb_HSPR_IncidentType t ON t.TypeID = a.TypeID
    LEFT JOIN Tb_HSPR_IncidentRegional r ON r.RegionalID = a.RegionalID
GO
CREATE TABLE Tb_HSPR_IncidentCoordinate (CoordinateID BIGINT PRIMARY KEY, CommID INT, IncidentID BIGINT, CoordinateMan NVARCHAR(50),
    CoordinateDate DATETIME, CoordinateContent NVARCHAR(MAX), IsDelete INT)
-- OA and HR: OA forms (reimbursement, purchase plan check, leave applications); personnel documents, salary data, rewards and punishments
CREATE TABLE Tb_Sys_User (UserCode NVARCHAR(50) PRIMARY KEY, UserName NVARCHAR(50), HandSign NVARCHAR(200))
GO
CREATE TABLE Tb_OAPublicWork_Reimbursement (InfoId INT PRIMARY KEY, Title NVARCHAR(200), InfoContent NVARCHAR(MAX), UserName NVARCHAR(50),
    DepName NVARCHAR(100), OrganName NVARCHAR(100), ReimbursementDate DATETIME)
GO
CREATE TABLE Tb_OAPublicWork_ReimbursementDetail (Id INT PRIMARY KEY, Tb_OAPublicWork_Reimbursement_InfoId INT, CostName NVARCHAR(100),
    Money DECIMAL(18,2), FileCount INT, BankName NVARCHAR(100), BankAccount NVARCHAR(50), CustName NVARCHAR(100))
GO
CREATE VIEW View_OAPublicWork_Reimbursement_Filter AS
SELECT r.*, COALESCE((SELECT SUM(d.Money) FROM Tb_OAPublicWork_ReimbursementDetail d WHERE d.Tb_OAPublicWork_Reimbursement_InfoId = r.InfoId), 0) AS SumMoney
FROM Tb_OAPublicWork_Reimbursement r
GO
CREATE TABLE Tb_OAPublicWork_BuyPlanCheck (InfoId INT PRIMARY KEY, Title NVARCHAR(200), InfoContent NVARCHAR(MAX))
GO
CREATE TABLE Tb_OAPublicWork_BuyPlanCheckDetail (InfoId INT PRIMARY KEY, Tb_OAPublicWork_BuyPlanCheck_InfoId INT, Num INT, SubjectName NVARCHAR(100),
    SubjectType NVARCHAR(100), BuyPlanMoney DECIMAL(18,2), HowMany DECIMAL(18,2), IsTempDelete INT)
GO
CREATE VIEW View_OAPublicWork_BuyPlanCheck_Filter AS
SELECT b.*, COALESCE((SELECT SUM(d.BuyPlanMoney * d.HowMany) FROM Tb_OAPublicWork_BuyPlanCheckDetail d
    WHERE d.Tb_OAPublicWork_BuyPlanCheck_InfoId = b.InfoId AND d.IsTempDelete = 0), 0) AS SumMoney
FROM Tb_OAPublicWork_BuyPlanCheck b
GO
CREATE TABLE Tb_Club_AskForReceipt (ReceiptSign NVARCHAR(50) PRIMARY KEY, PurchaseOrderNum NVARCHAR(50))
GO
CREATE TABLE Tb_Club_AskForReceiptDetail (Id INT PRIMARY KEY, ReceiptSign NVARCHAR(50), MerchName NVARCHAR(100), Standard NVARCHAR(100),
    MerchUnitName NVARCHAR(20), Price DECIMAL(18,2), Quantity DECIMAL(18,2))
GO
CREATE TABLE Tb_Pm_Leave (LeaveFlowId NVARCHAR(50) PRIMARY KEY, UserName NVARCHAR(50), DepName NVARCHAR(100), Reason NVARCHAR(500), BeOnLeave INT)
GO
CREATE TABLE Tb_Pm_LeaveDetail (Id INT PRIMARY KEY, LeaveFlowId NVARCHAR(50), CheckId INT, LeaveType NVARCHAR(50), BeginDate DATETIME,
    EndDate DATETIME, Days DECIMAL(18,2))
GO
CREATE VIEW View_Pm_LeaveFilter AS
SELECT l.*, COALESCE((SELECT SUM(d.Days) FROM Tb_Pm_LeaveDetail d WHERE d.LeaveFlowId = l.LeaveFlowId), 0) AS SumDays
FROM Tb_Pm_Leave l
GO
CREATE VIEW View_Pm_LeaveShowFilter AS
SELECT d.*, l.UserName FROM Tb_Pm_LeaveDetail d JOIN Tb_Pm_Leave l ON l.LeaveFlowId = d.LeaveFlowId
GO
CREATE TABLE Tb_Personnel_UserFiles (IID NVARCHAR(50) PRIMARY KEY, UserName NVARCHAR(50), Sex NVARCHAR(10), IDCard NVARCHAR(30),
    DepName NVARCHAR(100), PostName NVARCHAR(100), EntryDate DATETIME)
GO
CREATE TABLE Tb_Personnel_UserFilesRecord (Id INT PRIMARY KEY, IID NVARCHAR(50), PrintNum NVARCHAR(3), PrintName NVARCHAR(50),
    RecordDate DATETIME, OldValue NVARCHAR(200), NewValue NVARCHAR(200), Reason NVARCHAR(500))
GO
CREATE PROCEDURE Proc_Personnel_Report @IID NVARCHAR(50), @UserFilesPrintNum NVARCHAR(3) AS
SELECT u.*, r.PrintNum, r.PrintName, r.RecordDate, r.OldValue, r.NewValue, r.Reason FROM Tb_Personnel_UserFiles u
LEFT JOIN Tb_Personnel_UserFilesRecord r ON r.IID = u.IID AND r.PrintNum = @UserFilesPrintNum WHERE u.IID = @IID
GO
CREATE TABLE Tb_HSPR_RefundCollectReport (Id INT PRIMARY KEY, CommID INT, UserCode NVARCHAR(50), BeginDate DATETIME, EndDate DATETIME,
    CostName NVARCHAR(100), Amount DECIMAL(18,2))
GO
CREATE TABLE Tb_Personnel_RewardPunishment (Id INT PRIMARY KEY, IID NVARCHAR(50), CommID INT, RoleName NVARCHAR(100), DictionaryName NVARCHAR(50),
    IsReward INT, Amount DECIMAL(18,2), RPDate DATETIME)
GO

-- Purchase reports: purchase sheets, purchase plans, purchase orders
CREATE TABLE Tb_Mt_Purchase (Id NVARCHAR(50) PRIMARY KEY, PurchaseNum NVARCHAR(50), PurchaseDate DATETIME,
    PurchaseWareHouseName NVARCHAR(100), DepName NVARCHAR(100), UserName NVARCHAR(50), InstanceId INT, Memo NVARCHAR(500), SupplierName NVARCHAR(100))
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

-- Material statistics: in/out statistics by organisation, department and store
-- Tb_Club_Receipt / Tb_Club_ReceiptDetail are the material sheets' (ReceiptType 1 in, 2 out; StoreID is the warehouse)
ALTER TABLE Tb_Club_Receipt ADD PurposeCode NVARCHAR(50)
GO
ALTER TABLE Tb_Club_ReceiptDetail ADD MerchTypeCode NVARCHAR(50)
GO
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
