/*
 * Reads purchase requisitions. GetList appends the caller's condition to a SELECT over
 * Tb_Mt_Purchase. GetModel fetches one row by a parameterised Id and copies three of its columns
 * into a model.
 */
using System.Data;
using System.Data.SqlClient;
using BusinessRule;

namespace ELBELIA.BLL.Mt
{
    /// <summary>
    /// 采购申请单(Tb_Mt_Purchase)
    /// </summary>
    public class Bll_Tb_Mt_Purchase
    {
        /// <summary>
        /// 按条件取采购申请单
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return DBUtility.DbHelperSQL.Query("SELECT * FROM Tb_Mt_Purchase WHERE " + strWhere);
        }

        /// <summary>
        /// 按 Id 取一张采购申请单，没有时为 null
        /// </summary>
        public Model.Mt.Tb_Mt_Purchase GetModel(string Id)
        {
            DataTable dt = DbHelperSQL.Query(DbHelperSQL.ConnectionString, "SELECT * FROM Tb_Mt_Purchase WHERE Id = @Id", new SqlParameter("@Id", Id)).Tables[0];
            // An unknown Id gives null rather than an empty model, so callers must check before
            // using the result.
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            // Only Id, PurchaseNum and PurchaseWareHouseName are filled; every other field of the
            // model keeps its default.
            Model.Mt.Tb_Mt_Purchase model = new Model.Mt.Tb_Mt_Purchase();
            model.Id = dt.Rows[0]["Id"].ToString();
            model.PurchaseNum = dt.Rows[0]["PurchaseNum"].ToString();
            model.PurchaseWareHouseName = dt.Rows[0]["PurchaseWareHouseName"].ToString();
            return model;
        }
    }
}
