/*
 * Reads offset waiver detail rows from Tb_HSPR_OffsetWaivDetail, filtered by the condition text
 * held in the table object's SQLEx.
 */
using System.Data;
using DBComTables.Charges;

namespace BusinessRule
{
    /// <summary>
    /// 财务查询
    /// </summary>
    public partial class TWBusinRule
    {
        public DataTable HSPR_OffsetWaivDetail_Base_Filter(ref TbHSPROffsetWaivDetail Table)
        {
            return DbHelperSQL.Filter(ConnStr, "Tb_HSPR_OffsetWaivDetail", Table.SQLEx);
        }
    }
}
