/*
 * Holds the connection string used by every part of TWMaterial.
 */
namespace BusinessRule
{
    /// <summary>
    /// 物资：出入库单据与统计
    /// </summary>
    public partial class TWMaterial
    {
        private readonly string ConnStr;

        public TWMaterial(string SQLConnStr)
        {
            ConnStr = SQLConnStr;
        }
    }
}
