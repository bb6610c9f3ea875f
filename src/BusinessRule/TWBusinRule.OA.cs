/*
 * Reads rows of Tb_Sys_User filtered by the condition text in the table object's SQLEx.
 */
using System.Data;
using DBComTables.Sys;

namespace BusinessRule
{
    /// <summary>
    /// OA：用户(手写签名)
    /// </summary>
    public partial class TWBusinRule
    {
        public DataTable Sys_User_Base_Filter(ref TbSysUser Table)
        {
            return DbHelperSQL.Filter(ConnStr, "Tb_Sys_User", Table.SQLEx);
        }
    }
}
