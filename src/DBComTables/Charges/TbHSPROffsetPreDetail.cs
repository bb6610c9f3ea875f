/*
 * Carries only SQLEx, passed unchanged by HSPR_OffsetPreDetail_Base_Filter to DbHelperSQL.Filter.
 */
namespace DBComTables.Charges
{
    /// <summary>
    /// 预收冲抵明细
    /// </summary>
    public class TbHSPROffsetPreDetail
    {
        public string SQLEx { get; set; }
    }
}
