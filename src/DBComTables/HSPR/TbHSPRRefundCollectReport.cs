/*
 * Holds a single settable string, SQLEx, and has no logic.
 */
namespace DBComTables.HSPR
{
    /// <summary>
    /// 收款台账统计报表数据
    /// </summary>
    public class TbHSPRRefundCollectReport
    {
        public string SQLEx { get; set; }
    }
}
