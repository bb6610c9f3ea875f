using System.Data;
using System.Data.SqlClient;
using DBComTables.HSPR;

namespace BusinessRule
{
    /// <summary>
    /// 报事：受理单(派工/协调)及协调记录
    /// </summary>
    public partial class TWBusinRule
    {
        /// <summary>
        /// 报事受理单，带客户、房屋、类别、区域、部门等名称
        /// </summary>
        public DataTable HSPR_IncidentAccept_Filter(ref TbHSPRIncidentAccept Table)
        {
            return DbHelperSQL.Query(ConnStr, "SELECT * FROM View_HSPR_IncidentAccept_Filter WHERE IncidentID = @IncidentID",
                new SqlParameter("@IncidentID", Table.IncidentID)).Tables[0];
        }

        /// <summary>
        /// 报事的协调记录
        /// </summary>
        public DataTable HSPR_IncidentCoordinate_Filter(ref TbHSPRIncidentCoordinate Table)
        {
            return DbHelperSQL.Filter(ConnStr, "Tb_HSPR_IncidentCoordinate", Table.SQLEx);
        }
    }
}
