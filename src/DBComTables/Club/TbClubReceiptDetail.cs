/*
 * Holds a single settable string, SQLEx, and has no logic.
 */
namespace DBComTables.Club
{
    /// <summary>
    /// 物资出入库单明细
    /// </summary>
    public class TbClubReceiptDetail
    {
        public string SQLEx { get; set; }
    }
}
