/*
 * Holds only a long IncidentID, with no logic.
 */
namespace DBComTables.HSPR
{
    /// <summary>
    /// 报事受理
    /// </summary>
    public class TbHSPRIncidentAccept
    {
        public long IncidentID { get; set; }
    }
}
