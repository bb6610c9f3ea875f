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

-- receipt: Receipts and refund vouchers (收款收据, 预交收款收据, 退款凭据, 预交退款凭据) batch print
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
