/*
 * Lists Tb_Mt_StorageDetail rows by appending the caller's condition after WHERE, so that
 * condition must not be empty.
 */
using System.Data;
using ELBELIA.DBUtility;

namespace ELBELIA.BLL.Mt
{
    /// <summary>
    /// 入库单明细
    /// </summary>
    public class Bll_Tb_Mt_StorageDetail
    {
        public DataSet GetListForPrint(string strWhere)
        {
            return DbHelperSQL.Query("SELECT * FROM Tb_Mt_StorageDetail WHERE " + strWhere);
        }
    }
}
