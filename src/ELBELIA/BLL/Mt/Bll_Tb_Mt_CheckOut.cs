/*
 * Lists Tb_Mt_CheckOut rows by appending the caller's condition after WHERE, so that condition
 * must not be empty.
 */
using System.Data;
using ELBELIA.DBUtility;

namespace ELBELIA.BLL.Mt
{
    /// <summary>
    /// 领料出库单
    /// </summary>
    public class Bll_Tb_Mt_CheckOut
    {
        public DataSet GetList(string strWhere)
        {
            return DbHelperSQL.Query("SELECT * FROM Tb_Mt_CheckOut WHERE " + strWhere);
        }
    }
}
