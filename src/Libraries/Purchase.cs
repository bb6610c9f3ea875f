/*
 * Fetches one purchase request's detail rows from a filtered view, matching PurchaseId through a
 * SQL parameter and sorting by Id, over the given connection string.
 */
using System.Data;
using System.Data.SqlClient;
using BusinessRule;

namespace Libraries
{
    /// <summary>
    /// 采购申请单
    /// </summary>
    public class Purchase
    {
        /// <summary>
        /// 采购申请单的明细行(数量、单价、金额)
        /// </summary>
        public static DataSet GetPurchaseDetailList(string SQLConnStr, string PurchaseId)
        {
            return DbHelperSQL.Query(SQLConnStr, "SELECT * FROM View_Tb_Mt_PurchaseDetail_Filter WHERE PurchaseId = @PurchaseId ORDER BY Id",
                new SqlParameter("@PurchaseId", PurchaseId));
        }
    }
}
