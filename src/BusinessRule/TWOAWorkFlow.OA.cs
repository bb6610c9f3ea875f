/*
 * Reads reimbursement claims and purchase plan approvals with their details. It also lists claims
 * in a date range, for one organization or all of them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBComTables.OAPublicWork;

namespace BusinessRule
{
    /// <summary>
    /// OA 公务：报销单、购置计划审批
    /// </summary>
    public partial class TWOAWorkFlow
    {
        /// <summary>
        /// 报销单(带明细合计金额)
        /// </summary>
        public DataTable OAPublicWork_Reimbursement_Filter(ref TbOAPublicWorkReimbursement Table)
        {
            return DbHelperSQL.Filter(ConnStr, "View_OAPublicWork_Reimbursement_Filter", Table.SQLEx);
        }

        /// <summary>
        /// 购置计划审批(带明细合计金额)
        /// </summary>
        public DataTable OAPublicWork_BuyPlanCheck_Filter(ref TbOAPublicWorkBuyPlanCheck Table)
        {
            return DbHelperSQL.Filter(ConnStr, "View_OAPublicWork_BuyPlanCheck_Filter", Table.SQLEx);
        }

        public DataTable OAPublicWork_BuyPlanCheckDetail_Filter(ref TbOAPublicWorkBuyPlanCheckDetail Table)
        {
            // Detail lines come back in Num order. A null SQLEx still yields just the ORDER BY.
            return DbHelperSQL.Filter(ConnStr, "Tb_OAPublicWork_BuyPlanCheckDetail", Table.SQLEx + " ORDER BY Num");
        }

        /// <summary>
        /// 报账查询：期间内(含结束日)某机构的报销单，机构为空取全部
        /// </summary>
        public DataTable Reimbursement_Stat1(string StartDate, string EndDate, string OrganName)
        {
            // Both dates go through Convert.ToDateTime, so text that is not a date throws
            // FormatException. They are sent as yyyy-MM-dd strings, with the end moved one day
            // later so claims at any time on the end day are included. A null or empty OrganName
            // makes @OrganName = '' true, which returns every organization.
            return DbHelperSQL.QueryTable(ConnStr, "SELECT * FROM View_OAPublicWork_Reimbursement_Filter WHERE ReimbursementDate >= @StartDate"
                + " AND ReimbursementDate < @EndDate AND (@OrganName = '' OR OrganName = @OrganName) ORDER BY ReimbursementDate, InfoId",
                new SqlParameter("@StartDate", Convert.ToDateTime(StartDate).ToString("yyyy-MM-dd")),
                new SqlParameter("@EndDate", Convert.ToDateTime(EndDate).AddDays(1).ToString("yyyy-MM-dd")),
                new SqlParameter("@OrganName", OrganName ?? ""));
        }
    }
}
