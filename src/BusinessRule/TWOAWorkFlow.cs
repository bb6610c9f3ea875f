/*
 * Holds the connection string shared by the TWOAWorkFlow parts, and reads the approval records of
 * one workflow instance.
 */
using System.Data;
using System.Data.SqlClient;

namespace BusinessRule
{
    /// <summary>
    /// OA 工作流
    /// </summary>
    public partial class TWOAWorkFlow
    {
        private readonly string ConnStr;

        public TWOAWorkFlow(string SQLConnStr)
        {
            ConnStr = SQLConnStr;
        }

        /// <summary>
        /// 流程实例的审批记录，按办理时间排序
        /// </summary>
        public DataTable OAWorkFlow_GetWorkFlowNodeRecord_Filter(int InstanceId, string InstanceTypeCode)
        {
            // A null InstanceTypeCode is sent as an empty string, so it matches only rows with an
            // empty code.
            return DbHelperSQL.QueryTable(ConnStr, "SELECT * FROM Tb_OAWorkFlow_WorkFlowNodeRecord WHERE InstanceId = @InstanceId"
                + " AND InstanceTypeCode = @InstanceTypeCode ORDER BY WorkDate",
                new SqlParameter("@InstanceId", InstanceId), new SqlParameter("@InstanceTypeCode", InstanceTypeCode ?? ""));
        }
    }
}
