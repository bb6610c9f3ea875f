/*
 * Builds the reward and punishment statistics for a period. One SQL statement groups the records
 * three ways: by department and category (head count and amount), by department alone (reward and
 * punishment subtotals), and overall (grand totals, cross-joined onto every row). A non-empty
 * result is then passed to RCC; an empty one is returned as it is.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace ReportSuper
{
    public partial class RewardPunishmentStatistics_1000
    {
        /// <summary>
        /// 期间内(管理处为空取全部)各部门各奖惩类别的人次与金额，部门小计与合计，再按部门转成报表行
        /// </summary>
        private DataTable RewardPunishmentStatistics(string comm, string beginDate, string endDate, string connStr)
        {
            // A date range that is closed at the start and open at the end. An empty CommID
            // matches every community.
            string where = " FROM Tb_Personnel_RewardPunishment WHERE RPDate >= @BeginDate AND RPDate < @EndDate AND (@CommID = '' OR CommID = @CommID)";
            // {0} suffixes the column names: "" for the department subtotals and "To" for the
            // grand totals. Any IsReward other than 1 counts as a punishment.
            string sum = " SUM(CASE WHEN IsReward = 1 THEN 1 ELSE 0 END) AS AddMan{0}, SUM(CASE WHEN IsReward = 1 THEN Amount ELSE 0 END) AS AddStatistics{0},"
                + " SUM(CASE WHEN IsReward = 1 THEN 0 ELSE 1 END) AS ReduceMan{0}, SUM(CASE WHEN IsReward = 1 THEN 0 ELSE Amount END) AS ReduceStatistics{0}";
            // Rows are ordered by department and then category, and each row carries both its
            // department's subtotals and the grand totals.
            DataTable dt = BusinessRule.DbHelperSQL.QueryTable(connStr, "SELECT k.*, d.AddMan, d.AddStatistics, d.ReduceMan, d.ReduceStatistics,"
                + " t.AddManTo, t.AddStatisticsTo, t.ReduceManTo, t.ReduceStatisticsTo"
                + " FROM (SELECT RoleName, DictionaryName, COUNT(*) AS ManCount, SUM(Amount) AS ToBaseValue" + where + " GROUP BY RoleName, DictionaryName) k"
                + " JOIN (SELECT RoleName," + string.Format(sum, "") + where + " GROUP BY RoleName) d ON d.RoleName = k.RoleName"
                + " CROSS JOIN (SELECT" + string.Format(sum, "To") + where + ") t ORDER BY k.RoleName, k.DictionaryName",
                new SqlParameter("@BeginDate", Convert.ToDateTime(beginDate).ToString("yyyy-MM-dd")),
                new SqlParameter("@EndDate", Convert.ToDateTime(endDate).AddDays(1).ToString("yyyy-MM-dd")),
                new SqlParameter("@CommID", comm ?? ""));
            // Only non-empty results go through RCC.
            return dt.Rows.Count > 0 ? RCC(dt) : dt;
        }
    }
}
