using System.Data;
using System.Data.SqlClient;

namespace BusinessRule
{
    public partial class TWBusinRule
    {
        /// <summary>
        /// 申购单(按单号)的物资：Type 为 1 时按物资和单价汇总数量、金额，否则逐行
        /// </summary>
        public DataTable Club_AskForReceipt_GetOaMaterial(string ReceiptSign, string Type)
        {
            string from = " FROM Tb_Club_AskForReceiptDetail d JOIN Tb_Club_AskForReceipt r ON r.AskForReceiptID = d.AskForReceiptID"
                + " WHERE r.ReceiptSign = @ReceiptSign";
            string sql = Type == "1"
                ? "SELECT d.MerchName, d.Standard, d.MerchUnitName, d.Price, SUM(d.Quantity) AS Quantity, SUM(d.Quantity * d.Price) AS Amount"
                    + from + " GROUP BY d.MerchName, d.Standard, d.MerchUnitName, d.Price ORDER BY d.MerchName"
                : "SELECT d.*, d.Quantity * d.Price AS Amount" + from + " ORDER BY d.AskForDetailID";
            //取出的表不属于任何 DataSet，调用方把它加入自己的 DataSet
            DataSet ds = DbHelperSQL.Query(ConnStr, sql, new SqlParameter("@ReceiptSign", ReceiptSign ?? ""));
            DataTable dt = ds.Tables[0];
            ds.Tables.Remove(dt);
            return dt;
        }
    }
}
