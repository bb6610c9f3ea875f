/*
 * Holds a single settable string, SQLEx, and has no logic.
 */
namespace DBComTables.HSPR
{
    /// <summary>
    /// 报事协调记录
    /// </summary>
    public class TbHSPRIncidentCoordinate
    {
        public string SQLEx { get; set; }
    }
}
