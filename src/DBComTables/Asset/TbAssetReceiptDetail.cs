/*
 * Carries only SQLEx, the condition text TWAsset.ReceiptDetailFilter appends to its query.
 */
namespace DBComTables.Asset
{
    /// <summary>
    /// 资产领用单明细
    /// </summary>
    public class TbAssetReceiptDetail
    {
        public string SQLEx { get; set; }
    }
}
