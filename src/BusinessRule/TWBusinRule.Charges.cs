/*
 * Reads fee receipts, advance, refund and offset records, and the receipt-mode views. It also
 * writes and clears the print rows used by receipt reports. Most readers hand a table object's
 * SQLEx to DbHelperSQL.Filter, while the two receipt readers build their condition from ReceID.
 * The report inserts send a whole table object to DbHelperSQL.Insert. All calls use the ConnStr
 * chosen when TWBusinRule was constructed.
 */
using System.Data;
using System.Data.SqlClient;
using DBComTables.Charges;
using DBComTables.HSPR;

namespace BusinessRule
{
    /// <summary>
    /// 收费：收据、预收、退款与报表打印数据
    /// </summary>
    public partial class TWBusinRule
    {
        public DataTable HSPR_FeesReceipts_Base_Filter(ref TbHSPRFeesReceipts Table)
        {
            // The condition is built from ReceID alone, so every other field of Table is ignored.
            // ReceID 1024 gives " and ReceID = 1024".
            return DbHelperSQL.Filter(ConnStr, "Tb_HSPR_FeesReceipts", " and ReceID = " + Table.ReceID);
        }

        public DataTable HSPR_AdvanceFeesReceipts_Base_Filter(ref TbHSPRAdvanceFeesReceipts Table)
        {
            return DbHelperSQL.Filter(ConnStr, "Tb_HSPR_AdvanceFeesReceipts", " and ReceID = " + Table.ReceID);
        }

        /// <summary>
        /// 收据的费用明细(ReceiptType 1 收款收据，3 垫付收据)，按合并的比较顺序排列
        /// </summary>
        public DataTable HSPR_New_FeesReceipts_DetailFilter(int CommID, long ReceID, int ReceiptType)
        {
            // ORDER BY can follow the last condition because Filter appends this string at the
            // very end. Example: CommID 3, ReceID 88 and ReceiptType 1 give WHERE 1 = 1  and
            // CommID = 3 and ReceID = 88 and ReceiptType = 1 ORDER BY RoomID, and so on.
            return DbHelperSQL.Filter(ConnStr, "Tb_HSPR_FeesReceiptsDetail", " and CommID = " + CommID + " and ReceID = " + ReceID
                + " and ReceiptType = " + ReceiptType + " ORDER BY RoomID, CostID, HandID, MeterSign, FeesStateDate");
        }

        public DataTable HSPR_PrecRefundAudit_Filter(ref TbHSPRPrecRefundAudit Table)
        {
            return DbHelperSQL.Filter(ConnStr, "Tb_HSPR_PrecRefundAudit", Table.SQLEx);
        }

        /// <summary>
        /// 退款收据及其退款明细
        /// </summary>
        public DataTable HSPR_RefundFeesReceipts_Filter(ref TbHSPRRefundFeesReceipts Table)
        {
            return DbHelperSQL.Filter(ConnStr, "View_HSPR_RefundFeesReceipts_Filter", Table.SQLEx);
        }

        public DataTable HSPR_OffsetPreDetail_Base_Filter(ref TbHSPROffsetPreDetail Table)
        {
            return DbHelperSQL.Filter(ConnStr, "Tb_HSPR_OffsetPreDetail", Table.SQLEx);
        }

        public DataTable HSPR_PreCostsDetail_Base_Filter(ref TbHSPRPreCostsDetail Table)
        {
            return DbHelperSQL.Filter(ConnStr, "Tb_HSPR_PreCostsDetail", Table.SQLEx);
        }

        public DataTable HSPR_PrintReceiptsHis_Filter(ref TbHSPRPrintReceiptsHis Table)
        {
            return DbHelperSQL.Filter(ConnStr, "Tb_HSPR_PrintReceiptsHis", Table.SQLEx);
        }

        public DataTable HSPR_ParkingHand_Base_Filter(ref TbHSPRParkingHand Table)
        {
            return DbHelperSQL.Filter(ConnStr, "Tb_HSPR_ParkingHand", Table.SQLEx);
        }

        /// <summary>
        /// 收据的收费方式及金额
        /// </summary>
        public DataTable HSPR_FeesReceiptsMode_Filter(string SQLEx)
        {
            // SQLEx is passed straight through, so null returns every row of the view.
            return DbHelperSQL.Filter(ConnStr, "View_HSPR_FeesReceiptsMode_Filter", SQLEx);
        }

        /// <summary>
        /// 预收收据的收费方式及金额
        /// </summary>
        public DataTable HSPR_PreCostsReceiptsMode_Filter(string SQLEx)
        {
            return DbHelperSQL.Filter(ConnStr, "View_HSPR_PreCostsReceiptsMode_Filter", SQLEx);
        }

        /// <summary>
        /// 退款的审核人
        /// </summary>
        public DataTable HSPR_RefundFeesAuditing_Filter(string SQLEx)
        {
            return DbHelperSQL.Filter(ConnStr, "Tb_HSPR_RefundFeesAuditing", SQLEx);
        }

        /// <summary>
        /// Every public property of TbReportReceipt except SQLEx becomes an insert column, so
        /// property names must match Tb_Report_Receipt columns.
        /// </summary>
        public int Report_Receipt_Base_Insert(ref TbReportReceipt Table)
        {
            return DbHelperSQL.Insert(ConnStr, "Tb_Report_Receipt", Table);
        }

        /// <summary>
        /// 清除操作员在管理处的收据打印数据
        /// </summary>
        public void Report_Receipt_Base_DeleteMain(int CommID, string UserCode)
        {
            // Query is used only to run the DELETE; it produces no result set and the returned
            // DataSet is dropped. A null UserCode is sent as an empty string, which deletes only
            // rows whose UserCode is empty.
            DbHelperSQL.Query(ConnStr, "DELETE FROM Tb_Report_Receipt WHERE CommID = @CommID AND UserCode = @UserCode",
                new SqlParameter("@CommID", CommID), new SqlParameter("@UserCode", UserCode ?? ""));
        }

        /// <summary>
        /// Uses the same property-to-column rule as Report_Receipt_Base_Insert, against
        /// Tb_Report_PreReceipt.
        /// </summary>
        public int HSPR_Report_PreReceipt_Insert(ref TbReportPreReceipt Table)
        {
            return DbHelperSQL.Insert(ConnStr, "Tb_Report_PreReceipt", Table);
        }

        public int Report_Payment_Base_Insert(ref TbReportPayment Table)
        {
            return DbHelperSQL.Insert(ConnStr, "Tb_Report_Payment", Table);
        }
    }
}
