/*
 * Holds a single settable string, SQLEx, and has no logic.
 */
namespace DBComTables.Charges
{
    /// <summary>
    /// 收据补打记录
    /// </summary>
    public class TbHSPRPrintReceiptsHis
    {
        public string SQLEx { get; set; }
    }
}
