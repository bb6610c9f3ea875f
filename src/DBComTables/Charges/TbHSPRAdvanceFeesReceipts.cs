/*
 * Carries only ReceID, the receipt number HSPR_AdvanceFeesReceipts_Base_Filter filters on.
 */
namespace DBComTables.Charges
{
    /// <summary>
    /// 垫付收款收据
    /// </summary>
    public class TbHSPRAdvanceFeesReceipts
    {
        public long ReceID { get; set; }
    }
}
