/*
 * Runs a stored procedure named by the caller for personnel file printing. It also reads the
 * collection report table using a condition built by the caller.
 */
using System.Data;
using System.Data.SqlClient;
using DBComTables.HSPR;

namespace BusinessRule
{
    /// <summary>
    /// 人事：档案文书打印、工资条
    /// </summary>
    public partial class TWBusinRule
    {
        /// <summary>
        /// 执行报表存储过程，取某人某号文书(三位编号)的数据
        /// </summary>
        public DataTable Personnel_UserFilesReport(string IID, string ProcName, string UserFilesPrintNum)
        {
            // Null arguments are sent as empty strings, and only the first result set the
            // procedure returns is kept.
            return DbHelperSQL.RunProcedure(ConnStr, ProcName, new SqlParameter("@IID", IID ?? ""),
                new SqlParameter("@UserFilesPrintNum", UserFilesPrintNum ?? ""));
        }

        /// <summary>
        /// 某管理处某用户生成的收款台账(工资条)统计数据
        /// </summary>
        public DataTable HSPR_RefundCollectReport_Filter(ref TbHSPRRefundCollectReport Table)
        {
            return DbHelperSQL.Filter(ConnStr, "Tb_HSPR_RefundCollectReport", Table.SQLEx);
        }
    }
}
