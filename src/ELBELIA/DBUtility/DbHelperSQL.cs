/*
 * Forwards each query string unchanged to BusinessRule.DbHelperSQL.Query and returns its DataSet.
 */
using System.Data;

namespace ELBELIA.DBUtility
{
    /// <summary>
    /// 数据访问(web.config 的连接串)
    /// </summary>
    public class DbHelperSQL
    {
        public static DataSet Query(string SQLString)
        {
            return BusinessRule.DbHelperSQL.Query(SQLString);
        }
    }
}
