using System.Data;
using DBComTables.Charges;
using DBComTables.HSPR;

namespace BusinessRule
{
    /// <summary>
    /// 收费：收据、预收、退款与报表打印数据
    /// </summary>
    public partial class TWBusinRule
    {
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

        public int Report_Receipt_Base_Insert(ref TbReportReceipt Table)
        {
            return DbHelperSQL.Insert(ConnStr, "Tb_Report_Receipt", Table);
        }

        public int Report_Payment_Base_Insert(ref TbReportPayment Table)
        {
            return DbHelperSQL.Insert(ConnStr, "Tb_Report_Payment", Table);
        }
    }
}
