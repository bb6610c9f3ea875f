/*
 * Carries only SQLEx, the condition text TWAsset.ReceiptFilter appends to its query.
 */
namespace DBComTables.Asset
{
    /// <summary>
    /// 资产领用单
    /// </summary>
    public class TbAssetReceipt
    {
        public string SQLEx { get; set; }
    }
}
