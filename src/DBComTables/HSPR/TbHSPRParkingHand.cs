/*
 * Holds a single settable string, SQLEx, and has no logic.
 */
namespace DBComTables.HSPR
{
    /// <summary>
    /// 车位办理
    /// </summary>
    public class TbHSPRParkingHand
    {
        public string SQLEx { get; set; }
    }
}
