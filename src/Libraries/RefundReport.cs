using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using BusinessRule;
using Common;

namespace Libraries
{
    /// <summary>
    /// 暂收费用收退汇总：按费用项目合计期间内的收取、退还金额及结余
    /// </summary>
    public class RefundReport
    {
        public static DataTable LoadReortData(DataTable dtPara)
        {
            DataRow drPara = dtPara.Rows[0];
            List<SqlParameter> parms = new List<SqlParameter>();
            parms.Add(new SqlParameter("@StartDate", AppGlobal.StrToDate(drPara["StartDate"].ToString())));
            parms.Add(new SqlParameter("@EndDate", AppGlobal.StrToDate(drPara["EndDate"].ToString()).AddDays(1)));
            string sql = "SELECT CostName, SUM(ChargeAmount) AS ChargeAmount, SUM(RefundAmount) AS RefundAmount,"
                + " SUM(ChargeAmount) - SUM(RefundAmount) AS BalanceAmount FROM Tb_HSPR_TempFeesDetail"
                + " WHERE IsDelete = 0 AND BillsDate >= @StartDate AND BillsDate < @EndDate";
            string costNames = drPara["CostNames"].ToString();
            if (costNames != "")
            {
                string[] names = costNames.Split(',');
                for (int i = 0; i < names.Length; i++)
                {
                    sql += (i == 0 ? " AND CostName IN (" : ",") + "@c" + i;
                    parms.Add(new SqlParameter("@c" + i, names[i]));
                }
                sql += ")";
            }
            sql += " GROUP BY CostName ORDER BY CostName";
            string connStr = HttpContext.Current.Session["LoginSQLConnStr"].ToString();
            return DbHelperSQL.Query(connStr, sql, parms.ToArray()).Tables[0];
        }
    }
}
