/*
 * Holds the connection string shared by every part of TWBusinRule. It also reads print settings:
 * the settings a management office may use, and the raw rows of the use and report sources.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace BusinessRule
{
    /// <summary>
    /// 业务规则：各 _Filter 方法按调用方拼好的条件取同名的表或视图
    /// </summary>
    public partial class TWBusinRule
    {
        private readonly string ConnStr;

        /// <summary>
        /// With no argument, the connection string comes from the SQLConnString entry through
        /// DbHelperSQL.ConnectionString.
        /// </summary>
        public TWBusinRule()
            : this(DbHelperSQL.ConnectionString)
        {
        }

        public TWBusinRule(string SQLConnStr)
        {
            ConnStr = SQLConnStr;
        }

        #region 打印设置

        /// <summary>
        /// 管理处可用的打印设置：先取管理处自己的，再取公共的
        /// </summary>
        public DataTable System_UseRep_ListFilter(int CommID, string RepType)
        {
            // The office's own rows get IsPublic 0; public templates get IsPublic 1 and empty Use
            // columns. The final ORDER BY IsPublic sorts the whole union, so the office's rows
            // come first. A null RepType is sent as an empty string.
            string sql = "SELECT RepEtCell, CommandData, CellData, ColData, UseCommandData, UseCellData, UseColData, 0 AS IsPublic"
                + " FROM View_System_UseRep WHERE CommID = @CommID AND RepType = @RepType AND IsDelete = 0"
                + " UNION ALL SELECT RepEtCell, CommandData, CellData, ColData, '', '', '', 1"
                + " FROM Tb_System_Report WHERE RepType = @RepType AND IsPublic = 1 ORDER BY IsPublic";
            return DbHelperSQL.QueryTable(ConnStr, sql, new SqlParameter("@CommID", CommID), new SqlParameter("@RepType", RepType ?? ""));
        }

        public DataTable System_UseRep_Base_Filter(ref DBComTables.Sys.TbSystemUseRep Table)
        {
            return DbHelperSQL.Filter(ConnStr, "View_System_UseRep", Table.SQLEx);
        }

        public DataTable System_Report_Base_Filter(ref DBComTables.Sys.TbSystemReport Table)
        {
            return DbHelperSQL.Filter(ConnStr, "Tb_System_Report", Table.SQLEx);
        }

        #endregion
    }
}
