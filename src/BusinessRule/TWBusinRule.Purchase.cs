/*
 * Forwards the requisition-material lookup to a new TWMaterial built on this instance's connection
 * string, so both classes query the same database.
 */
using System.Data;

namespace BusinessRule
{
    public partial class TWBusinRule
    {
        /// <summary>
        /// 申购物资：同 TWMaterial.Club_AskForReceipt_GetOaMaterial
        /// </summary>
        public DataTable Club_AskForReceipt_GetOaMaterial(string Sign, string Type)
        {
            return new TWMaterial(ConnStr).Club_AskForReceipt_GetOaMaterial(Sign, Type);
        }
    }
}
