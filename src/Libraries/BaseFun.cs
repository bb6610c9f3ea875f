/*
 * Builds SQL condition fragments from a query-parameter DataRow for the report classes. Each
 * fragment starts with " AND ", so callers append it after a WHERE that already holds a condition.
 * Values are embedded as literals with their single quotes doubled.
 */
using System;
using System.Data;
using System.Linq;

namespace Libraries
{
    /// <summary>
    /// 查询条件拼接
    /// </summary>
    public class BaseFun
    {
        /// <summary>
        /// 按列定义把查询行里有值的列拼成条件：string 列模糊匹配，其它类型相等
        /// </summary>
        public static string ConvertSearchSql(DataRow Row, string[,] DataColumns)
        {
            string sql = "";
            for (int i = 0; i < DataColumns.GetLength(0); i++)
            {
                string col = DataColumns[i, 0];
                // Columns missing from the row, or blank after trimming, add nothing, so a row
                // with no values yields an empty string.
                if (!Row.Table.Columns.Contains(col) || Row[col].ToString().Trim() == "")
                {
                    continue;
                }
                string value = Row[col].ToString().Trim().Replace("'", "''");
                // With {{"CastName","string"}} and the value Gas, this appends " AND CastName LIKE
                // '%Gas%' "; an int column holding 3 gives " AND CompanyType = '3' ".
                sql += DataColumns[i, 1] == "string" ? " AND " + col + " LIKE '%" + value + "%' " : " AND " + col + " = '" + value + "' ";
            }
            return sql;
        }

        /// <summary>
        /// 查询行的日期区间 StartDate..EndDate(含当天)及费用名称 CostNames(逗号分隔，空为全部)的条件
        /// </summary>
        internal static string PeriodCostSql(DataRow Row, string DateColumn)
        {
            // The row must have StartDate and EndDate. The end bound is one day later and
            // exclusive, so an EndDate of day D gives "< D+1" and keeps rows at any time on day D.
            string sql = " AND " + DateColumn + " >= '" + global::Common.AppGlobal.StrToDate(Row["StartDate"].ToString()).ToString("yyyy-MM-dd") + "'"
                + " AND " + DateColumn + " < '" + global::Common.AppGlobal.StrToDate(Row["EndDate"].ToString()).AddDays(1).ToString("yyyy-MM-dd") + "'";
            // The names are split on both ASCII and full-width commas with empty pieces dropped,
            // so "Water,Power" gives IN ('Water','Power'); a blank value adds no IN clause and
            // every cost is included.
            string[] names = Row["CostNames"].ToString().Split(new char[] { ',', '，' }, StringSplitOptions.RemoveEmptyEntries);
            if (names.Length > 0)
            {
                sql += " AND CostName IN (" + string.Join(",", names.Select(n => "'" + n.Trim().Replace("'", "''") + "'")) + ")";
            }
            return sql;
        }
    }
}
