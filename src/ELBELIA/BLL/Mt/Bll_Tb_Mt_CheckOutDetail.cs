/*
 * Two queries that each append the caller's condition after WHERE: one lists detail rows with an
 * optional sort, the other reads a view with one row per material.
 */
using System.Data;
using ELBELIA.DBUtility;

namespace ELBELIA.BLL.Mt
{
    /// <summary>
    /// 领料出库单明细
    /// </summary>
    public class Bll_Tb_Mt_CheckOutDetail
    {
        public DataSet GetList(string strWhere, string filedOrder)
        {
            // An empty filedOrder adds no ORDER BY; "Id" gives "... ORDER BY Id".
            return DbHelperSQL.Query("SELECT * FROM Tb_Mt_CheckOutDetail WHERE " + strWhere + (filedOrder == "" ? "" : " ORDER BY " + filedOrder));
        }

        /// <summary>
        /// 领料成本结算：同一物资的明细合为一行
        /// </summary>
        public DataSet GetAccountList(string strWhere)
        {
            return DbHelperSQL.Query("SELECT * FROM View_Tb_Mt_CheckOutDetail_Account WHERE " + strWhere);
        }
    }
}
