/*
 * Builds and runs one grouped query over Tb_CS_ContractCharge for the contract charge report. It
 * combines column filters from BaseFun with optional contract date bounds and returns the first
 * table of the result.
 */
using System.Data;

namespace Libraries
{
    /// <summary>
    /// 合同费用
    /// </summary>
    public class CsCost
    {
        /// <summary>
        /// 合同费用统计：按公司类型、费用、科目及合同期间过滤，每个合同每项费用一行
        /// </summary>
        public DataTable GetContractChargeStatisticsDatatable(DataRow drParameter)
        {
            // CompanyType is compared by equality and CastName and SubjectName by LIKE; blank
            // parameters add no filter.
            string[,] columns = new string[,] { { "CompanyType", "int" }, { "CastName", "string" }, { "SubjectName", "string" } };
            string sql = "SELECT ContractNo, ContractName, CompanyName, CastName, SubjectName, SUM(ChargeAmount) AS ChargeAmount,"
                + " SUM(PaidAmount) AS PaidAmount, SUM(ChargeAmount - PaidAmount) AS DebtsAmount FROM Tb_CS_ContractCharge"
                + " WHERE ISNULL(IsDelete,0) = 0" + BaseFun.ConvertSearchSql(drParameter, columns);
            // Unlike the BaseFun filters, which skip missing columns, these lookups need
            // ContractBegin and ContractEnd to exist in the row even when they are blank. The end
            // bound is exclusive of the next day, so contracts ending at any time on the chosen
            // day are kept.
            if (drParameter["ContractBegin"].ToString() != "")
            {
                sql += " AND ContractBeginDate >= '" + global::Common.AppGlobal.StrToDate(drParameter["ContractBegin"].ToString()).ToString("yyyy-MM-dd") + "'";
            }
            if (drParameter["ContractEnd"].ToString() != "")
            {
                sql += " AND ContractEndDate < '" + global::Common.AppGlobal.StrToDate(drParameter["ContractEnd"].ToString()).AddDays(1).ToString("yyyy-MM-dd") + "'";
            }
            sql += " GROUP BY ContractNo, ContractName, CompanyName, CastName, SubjectName ORDER BY ContractNo, CastName";
            return BusinessRule.DbHelperSQL.Query(sql).Tables[0];
        }
    }
}
