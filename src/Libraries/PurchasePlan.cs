/*
 * Fetches one purchase plan's detail rows from a filtered view, matching PlanId through a SQL
 * parameter and sorting by Id, over the given connection string.
 */
using System.Data;
using System.Data.SqlClient;
using BusinessRule;

namespace Libraries
{
    /// <summary>
    /// 采购计划
    /// </summary>
    public class PurchasePlan
    {
        /// <summary>
        /// 采购计划的明细行(数量、单价、金额)
        /// </summary>
        public static DataSet GetPurchasePlanDetailList(string SQLConnStr, string PlanId)
        {
            return DbHelperSQL.Query(SQLConnStr, "SELECT * FROM View_Tb_Mt_PurchasePlanDetail_Filter WHERE PlanId = @PlanId ORDER BY Id",
                new SqlParameter("@PlanId", PlanId));
        }
    }
}
