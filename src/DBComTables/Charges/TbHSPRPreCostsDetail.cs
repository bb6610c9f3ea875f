/*
 * Carries only SQLEx, passed unchanged by HSPR_PreCostsDetail_Base_Filter to DbHelperSQL.Filter.
 */
namespace DBComTables.Charges
{
    /// <summary>
    /// 预收款明细
    /// </summary>
    public class TbHSPRPreCostsDetail
    {
        public string SQLEx { get; set; }
    }
}
