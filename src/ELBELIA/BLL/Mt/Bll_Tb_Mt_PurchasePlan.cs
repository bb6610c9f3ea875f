/*
 * Reads purchase plans: GetList appends the caller's condition after WHERE in a SELECT over
 * Tb_Mt_PurchasePlan.
 */
using System.Data;

namespace ELBELIA.BLL.Mt
{
    /// <summary>
    /// 采购计划(Tb_Mt_PurchasePlan)
    /// </summary>
    public class Bll_Tb_Mt_PurchasePlan
    {
        /// <summary>
        /// 按条件取采购计划
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return DBUtility.DbHelperSQL.Query("SELECT * FROM Tb_Mt_PurchasePlan WHERE " + strWhere);
        }
    }
}
