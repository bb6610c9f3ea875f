/*
 * Lists the materials on a requisition. It joins detail rows to their headers and sums quantity
 * and amount per item and unit price.
 */
using System.Data;
using System.Data.SqlClient;

namespace BusinessRule
{
    /// <summary>
    /// 物资：OA 单据关联的申购物资
    /// </summary>
    public partial class TWMaterial
    {
        /// <summary>
        /// 申购单的物资，按物资与单价汇总。Type "1": Sign 为采购单号；其他: Sign 为申购单标识
        /// </summary>
        public DataTable Club_AskForReceipt_GetOaMaterial(string Sign, string Type)
        {
            // The CASE chooses which header column @Sign is compared with. Lines with the same
            // item but different prices stay separate. Example: one item at price 2 on two lines
            // with quantities 3 and 4 gives Quantity 7 and Amount 14.
            return DbHelperSQL.QueryTable(ConnStr, "SELECT d.MerchName, d.Standard, d.MerchUnitName, d.Price, SUM(d.Quantity) AS Quantity,"
                + " SUM(d.Price * d.Quantity) AS Amount FROM Tb_Club_AskForReceiptDetail d JOIN Tb_Club_AskForReceipt a ON a.ReceiptSign = d.ReceiptSign"
                + " WHERE (CASE WHEN @Type = '1' THEN a.PurchaseOrderNum ELSE a.ReceiptSign END) = @Sign"
                + " GROUP BY d.MerchName, d.Standard, d.MerchUnitName, d.Price ORDER BY d.MerchName",
                new SqlParameter("@Sign", Sign ?? ""), new SqlParameter("@Type", Type ?? ""));
        }
    }
}
