/*
 * Reads stock-count detail lines: GetList appends the caller's condition after WHERE in a SELECT
 * over Tb_Mt_InventoryDetail.
 */
using System.Data;
using ELBELIA.DBUtility;

namespace ELBELIA.BLL.Mt
{
    /// <summary>
    /// 盘点单明细
    /// </summary>
    public class Bll_Tb_Mt_InventoryDetail
    {
        public DataSet GetList(string strWhere)
        {
            return DbHelperSQL.Query("SELECT * FROM Tb_Mt_InventoryDetail WHERE " + strWhere);
        }
    }
}
