/*
 * Sums due, paid and waived amounts per cost name from Tb_HSPR_Fees for the period in the first
 * parameter row; arrears are due minus paid minus waived, so 100 due, 60 paid and 10 waived gives
 * 30.
 */
using System.Data;

namespace Libraries
{
    /// <summary>
    /// 财务管理报表：期间内各费用的应收、实收、减免与欠费
    /// </summary>
    public class FinanceManageReport
    {
        public static DataTable LoadReortData(DataTable dtPara)
        {
            string sql = "SELECT CostName, SUM(DueAmount) AS DueAmount, SUM(PaidAmount) AS PaidAmount, SUM(WaivAmount) AS WaivAmount,"
                + " SUM(DueAmount - PaidAmount - WaivAmount) AS DebtsAmount FROM Tb_HSPR_Fees WHERE ISNULL(IsDelete,0) = 0"
                + BaseFun.PeriodCostSql(dtPara.Rows[0], "FeesDueDate") + " GROUP BY CostName ORDER BY CostName";
            return ELBELIA.DBUtility.DbHelperSQL.Query(sql).Tables[0];
        }
    }
}
