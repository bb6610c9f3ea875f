/*
 * Carries only ReceID, the receipt number HSPR_FeesReceipts_Base_Filter filters on.
 */
namespace DBComTables.Charges
{
    /// <summary>
    /// 收款收据
    /// </summary>
    public class TbHSPRFeesReceipts
    {
        public long ReceID { get; set; }
    }
}
