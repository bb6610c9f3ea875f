/*
 * For each cost name in the first parameter row's period, sums Direction 1 amounts as charged and
 * Direction 2 amounts as refunded. The balance adds Direction 1 and subtracts every other
 * direction, so 500 in and 120 out gives 380.
 */
using System.Data;

namespace Libraries
{
    /// <summary>
    /// 暂收费用收退汇总：期间内各费用的暂收与退款
    /// </summary>
    public class RefundReport
    {
        public static DataTable LoadReortData(DataTable dtPara)
        {
            string sql = "SELECT CostName, SUM(CASE WHEN Direction = 1 THEN Amount ELSE 0 END) AS ChargeAmount,"
                + " SUM(CASE WHEN Direction = 2 THEN Amount ELSE 0 END) AS RefundAmount,"
                + " SUM(CASE WHEN Direction = 1 THEN Amount ELSE 0 - Amount END) AS BalanceAmount"
                + " FROM Tb_HSPR_TempFeesDetail WHERE ISNULL(IsDelete,0) = 0" + BaseFun.PeriodCostSql(dtPara.Rows[0], "BillsDate")
                + " GROUP BY CostName ORDER BY CostName";
            return ELBELIA.DBUtility.DbHelperSQL.Query(sql).Tables[0];
        }
    }
}
