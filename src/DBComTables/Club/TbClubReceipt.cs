/*
 * Holds a single settable string, SQLEx, and has no logic.
 */
namespace DBComTables.Club
{
    /// <summary>
    /// 物资出入库单
    /// </summary>
    public class TbClubReceipt
    {
        public string SQLEx { get; set; }
    }
}
