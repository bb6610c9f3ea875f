/*
 * Holds a single settable string, SQLEx, and has no logic.
 */
namespace DBComTables.Charges
{
    /// <summary>
    /// 退款收据
    /// </summary>
    public class TbHSPRRefundFeesReceipts
    {
        public string SQLEx { get; set; }
    }
}
