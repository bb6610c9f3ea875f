/*
 * Reads stock-count headers: GetList appends the caller's condition after WHERE in a SELECT over
 * Tb_Mt_Inventory.
 */
using System.Data;
using ELBELIA.DBUtility;

namespace ELBELIA.BLL.Mt
{
    /// <summary>
    /// 盘点单
    /// </summary>
    public class Bll_Tb_Mt_Inventory
    {
        public DataSet GetList(string strWhere)
        {
            return DbHelperSQL.Query("SELECT * FROM Tb_Mt_Inventory WHERE " + strWhere);
        }
    }
}
