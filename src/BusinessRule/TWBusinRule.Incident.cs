/*
 * Reads one incident acceptance record through its view, and an incident's coordination records
 * from their table. Both go through DbHelperSQL.Filter on the TWBusinRule connection.
 */
using System.Data;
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
            // Only IncidentID is used, written into the condition as a number, so any SQLEx on
            // Table has no effect here.
            return DbHelperSQL.Filter(ConnStr, "View_HSPR_IncidentAccept_Filter", " and IncidentID = " + Table.IncidentID.ToString());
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
