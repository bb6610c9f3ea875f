/*
 * Holds a single settable string, SQLEx, and has no logic.
 */
namespace DBComTables.Charges
{
    /// <summary>
    /// 预交退款审核
    /// </summary>
    public class TbHSPRPrecRefundAudit
    {
        public string SQLEx { get; set; }
    }
}
