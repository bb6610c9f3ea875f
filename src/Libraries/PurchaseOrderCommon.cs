/*
 * Three report queries share one private builder. Each supplies its SELECT list and a GROUP BY or
 * ORDER BY tail, and Query adds the WHERE built from the first parameter row. Filter values are
 * bound as SQL parameters and every query runs on DbHelperSQL.ConnectionString.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using BusinessRule;

namespace Libraries
{
    /// <summary>
    /// 采购订单报表：按报表参数(仓库、供方、采购日期段、采购类型、采购方式、采购单号)取订单明细
    /// </summary>
    public class PurchaseOrderCommon
    {
        /// <summary>
        /// 采购明细：每一行订单明细
        /// </summary>
        public static DataTable PurchaseOrderDetail(DataTable Para)
        {
            return Query(Para, "SELECT *", " ORDER BY PurchaseDate, PurchaseNum, Id");
        }

        /// <summary>
        /// 采购汇总：按供方汇总订单数和金额
        /// </summary>
        public static DataTable PurchaseOrderStat(DataTable Para)
        {
            // COUNT(DISTINCT OrderId) counts each order once even when it has several detail rows.
            return Query(Para, "SELECT SupplierName, COUNT(DISTINCT OrderId) AS OrderCount, SUM(Amount) AS Amount",
                " GROUP BY SupplierName ORDER BY SupplierName");
        }

        /// <summary>
        /// 供方订货：按供方、物资、单价汇总数量和金额
        /// </summary>
        public static DataTable PurchaseOrderSupplierGoods(DataTable Para)
        {
            return Query(Para, "SELECT SupplierName, MaterialName, Spec, Unit, Price, SUM(Quantity) AS Quantity, SUM(Amount) AS Amount",
                " GROUP BY SupplierName, MaterialName, Spec, Unit, Price ORDER BY SupplierName, MaterialName");
        }

        /// <summary>
        /// Starting from WHERE 1 = 1 lets every filter be appended with AND. The row must have all
        /// seven parameter columns; blank ones add nothing.
        /// </summary>
        private static DataTable Query(DataTable Para, string Select, string Tail)
        {
            DataRow dr = Para.Rows[0];
            StringBuilder sql = new StringBuilder(Select + " FROM View_Tb_Mt_PurchaseOrderDetail_Filter WHERE 1 = 1");
            List<SqlParameter> parms = new List<SqlParameter>();
            foreach (string col in new string[] { "WareHouseName", "SupplierName", "PurchaseType", "BuyMethod", "PurchaseNum" })
            {
                if (dr[col].ToString() != "")
                {
                    // Matches exactly, not with LIKE; the parameter name repeats the column name,
                    // so SupplierName gives @SupplierName.
                    sql.Append(" AND " + col + " = @" + col);
                    parms.Add(new SqlParameter("@" + col, dr[col].ToString()));
                }
            }
            //日期段含结束日当天
            if (dr["PurchaseStartDate"].ToString() != "")
            {
                sql.Append(" AND PurchaseDate >= @StartDate");
                // The date is sent as a yyyy-MM-dd string, so SQL Server converts it when
                // comparing it with PurchaseDate.
                parms.Add(new SqlParameter("@StartDate", global::Common.AppGlobal.StrToDate(dr["PurchaseStartDate"].ToString()).ToString("yyyy-MM-dd")));
            }
            if (dr["PurchaseEndDate"].ToString() != "")
            {
                sql.Append(" AND PurchaseDate < @EndDate");
                parms.Add(new SqlParameter("@EndDate", global::Common.AppGlobal.StrToDate(dr["PurchaseEndDate"].ToString()).AddDays(1).ToString("yyyy-MM-dd")));
            }
            // The caller's tail comes straight after the WHERE, so its GROUP BY and ORDER BY apply
            // after all filters.
            return DbHelperSQL.QueryTable(DbHelperSQL.ConnectionString, sql + Tail, parms.ToArray());
        }
    }
}
