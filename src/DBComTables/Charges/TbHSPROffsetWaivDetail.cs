/*
 * Carries only SQLEx, passed unchanged by HSPR_OffsetWaivDetail_Base_Filter to DbHelperSQL.Filter.
 */
namespace DBComTables.Charges
{
    /// <summary>
    /// 预交冲抵减免明细
    /// </summary>
    public class TbHSPROffsetWaivDetail
    {
        public string SQLEx { get; set; }
    }
}
