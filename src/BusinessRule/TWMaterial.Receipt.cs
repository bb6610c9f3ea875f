/*
 * Reads stock receipt headers and their detail lines, filtered by the condition text in each table
 * object's SQLEx.
 */
using System.Data;
using DBComTables.Club;

namespace BusinessRule
{
    /// <summary>
    /// 物资：出入库单据
    /// </summary>
    public partial class TWMaterial
    {
        public DataTable Club_Receipt_Base_Filter(ref TbClubReceipt Table)
        {
            return DbHelperSQL.Filter(ConnStr, "Tb_Club_Receipt", Table.SQLEx);
        }

        /// <summary>
        /// 出入库单的明细，按录入顺序
        /// </summary>
        public DataTable Club_ReceiptDetail_Base_GetDetailFilter(ref TbClubReceiptDetail Table)
        {
            // A null SQLEx still works here, because concatenation then yields just the ORDER BY.
            return DbHelperSQL.Filter(ConnStr, "Tb_Club_ReceiptDetail", Table.SQLEx + " ORDER BY ReceiptDetailID");
        }
    }
}
