/*
 * Holds a single settable string, SQLEx, and has no logic.
 */
namespace DBComTables.OAPublicWork
{
    /// <summary>
    /// 报销单
    /// </summary>
    public class TbOAPublicWorkReimbursement
    {
        public string SQLEx { get; set; }
    }
}
