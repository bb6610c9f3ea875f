/*
 * Passes the first parameter row's dates and warehouse id as strings, after two empty arguments,
 * to TWMaterial.Club_StoreStat2 on the session's LoginSQLConnStr, and returns that table.
 */
using System.Data;
using System.Web;

namespace Libraries
{
    /// <summary>
    /// 物资统计
    /// </summary>
    public class MaterialStat
    {
        /// <summary>
        /// 库存综合汇总：参数首行所选仓库(WareHouseID，空则全部)各物资在 StartDate 至 EndDate 的期初、入库、出库与期末
        /// </summary>
        public static DataTable ComprehensiveReport(DataTable ReportParaTable)
        {
            DataRow row = ReportParaTable.Rows[0];
            return new BusinessRule.TWMaterial(HttpContext.Current.Session["LoginSQLConnStr"].ToString()).Club_StoreStat2("", "",
                row["StartDate"].ToString(), row["EndDate"].ToString(), row["WareHouseID"].ToString());
        }
    }
}
